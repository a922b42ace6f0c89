/*
 * Supplies one calibrator's fixed settings: a 100 by 100 size, luminance from 0 to 2000, and type
 * code 16. Profiles are supported but not chosen by file path, and no zero calibration is needed.
 */
namespace ZenviVel.Calibrator
{
    public class SpyderProConfig : ICalibratorConfig
    {
        public static string CalibratorName => "DataColor SpyderPro";
        public static double CalibratorWidth => 100.0;
        public static double CalibratorHeight => 100.0;
        public static double MaxLum => 2000.0;
        public static double MinLum => 0;
        public string ProfileExtensions => null;
        public bool IsSupportProfiles => true;
        public bool IsSupportProfilePath => false;
        /// <summary>
        /// No other shown config uses code 16, though the 2000 ceiling equals
        /// SpyderX2UltraConfig's.
        /// </summary>
        public int InstrumentType => 16;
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
