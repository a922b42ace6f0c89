/*
 * Supplies one calibrator's fixed settings: a 60 by 60 size, luminance from 0.001 to 5000, and
 * type code 18. Profiles are supported but not chosen by file path, and no zero calibration is
 * needed.
 */
namespace ZenviVel.Calibrator
{
    public class MK550TConfig : ICalibratorConfig
    {
        public static string CalibratorName => "Uprtek MK550T";
        public static double CalibratorWidth => 60.0;
        public static double CalibratorHeight => 60.0;
        public static double MaxLum => 5000.0;
        public static double MinLum => 0.001;
        /// <summary>
        /// This is an empty string rather than null, the value the other path-less configs use, so
        /// a null check on ProfileExtensions treats it differently.
        /// </summary>
        public string ProfileExtensions => "";
        public bool IsSupportProfiles => true;
        public bool IsSupportProfilePath => false;
        public int InstrumentType => 18;
        public bool IsNeedZeroCalibration => false;
        public bool IsSupportProfileAuto => true;

        public string GetCalibratorName()
        {
            return CalibratorName;
        }

        public int GetCalibratorType()
        {
            return InstrumentType;
        }

        public double GetCalibratorWidth()
        {
            return CalibratorWidth;
        }

        public double GetCalibrtorHeight()
        {
            return CalibratorHeight;
        }

        public double GetMaxLum()
        {
            return MaxLum;
        }

        public double GetMinLum()
        {
            return MinLum;
        }
    }
}
