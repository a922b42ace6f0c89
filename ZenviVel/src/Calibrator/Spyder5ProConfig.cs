/*
 * Supplies one calibrator's fixed settings: a 100 by 100 size, luminance from 0 to 1500, and type
 * code 2. Profiles are supported but not chosen by file path, and no zero calibration is needed.
 */
namespace ZenviVel.Calibrator
{
    public class Spyder5ProConfig : ICalibratorConfig
    {
        public static string CalibratorName => "DataColor Spyder 5 PRO";
        public static double CalibratorWidth => 100.0;
        public static double CalibratorHeight => 100.0;
        public static double MaxLum => 1500.0;
        public static double MinLum => 0;
        public string ProfileExtensions => null;
        public bool IsSupportProfiles => true;
        public bool IsSupportProfilePath => false;
        /// <summary>
        /// Shared with Spyder5EliteConfig and Spyder5ExpressConfig, which match this config in
        /// every value but the name.
        /// </summary>
        public int InstrumentType => 2;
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
