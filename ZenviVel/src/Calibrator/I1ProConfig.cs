/*
 * Supplies one calibrator's fixed settings: a 100 by 100 size, luminance from 0 to 1500, and type
 * code 9. Profiles are supported but not chosen by file path, and a zero calibration is required.
 */
namespace ZenviVel.Calibrator
{
    public class I1ProConfig : ICalibratorConfig
    {
        public static string CalibratorName => "X-Rite i1 Pro";
        public static double CalibratorWidth => 100.0;
        public static double CalibratorHeight => 100.0;
        public static double MaxLum => 1500.0;
        public static double MinLum => 0;
        public string ProfileExtensions => null;
        /// <summary>
        /// This flag separates it from I1Pro2Config, which shares type code 9 but reports no
        /// profile support.
        /// </summary>
        public bool IsSupportProfiles => true;
        public bool IsSupportProfilePath => false;
        public int InstrumentType => 9;
        public bool IsNeedZeroCalibration => true;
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
