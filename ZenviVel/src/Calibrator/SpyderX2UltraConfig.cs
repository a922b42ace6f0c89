/*
 * Supplies one calibrator's fixed settings: a 100 by 100 size, luminance from 0 to 2000, and type
 * code 11. Profiles are supported but not chosen by file path, and no zero calibration is needed.
 */
namespace ZenviVel.Calibrator
{
    public class SpyderX2UltraConfig : ICalibratorConfig
    {
        public static string CalibratorName => "DataColor Spyder X2 Ultra";
        public static double CalibratorWidth => 100.0;
        public static double CalibratorHeight => 100.0;
        public static double MaxLum => 2000.0;
        public static double MinLum => 0;
        public string ProfileExtensions => null;
        public bool IsSupportProfiles => true;
        public bool IsSupportProfilePath => false;
        /// <summary>
        /// Same code as SpyderX2EliteConfig, whose ceiling is 750, so the two are told apart by
        /// name or by GetMaxLum.
        /// </summary>
        public int InstrumentType => 11;

        public bool IsSupportProfileAuto => true;
        public bool IsNeedZeroCalibration => false;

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
