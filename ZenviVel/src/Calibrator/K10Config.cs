/*
 * Supplies one calibrator's fixed settings: a 100 by 100 size, luminance from 0 to 1500, and type
 * code 4. Profiles are supported but not chosen by file path, and no zero calibration is needed.
 */
namespace ZenviVel.Calibrator
{
    public class K10Config : ICalibratorConfig
    {
        public static string CalibratorName => "Klein K-10";
        public static double CalibratorWidth => 100.0;
        public static double CalibratorHeight => 100.0;
        public static double MaxLum => 1500.0;
        public static double MinLum => 0;
        public string ProfileExtensions => null;
        public bool IsSupportProfiles => true;
        public bool IsSupportProfilePath => false;
        /// <summary>
        /// No other shown config uses code 4. The profile extension is null because profiles are
        /// not picked by path.
        /// </summary>
        public int InstrumentType => 4;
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
