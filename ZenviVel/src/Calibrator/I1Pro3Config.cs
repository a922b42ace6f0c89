/*
 * Supplies one calibrator's fixed settings: a 100 by 100 size, luminance from 0 to 1500, and type
 * code 13. Profiles are not supported, and a zero calibration is required.
 */
namespace ZenviVel.Calibrator
{
    public class I1Pro3Config : ICalibratorConfig
    {
        public static string CalibratorName => "X-Rite i1 BASIC Pro 3";
        public static double CalibratorWidth => 100;
        public static double CalibratorHeight => 100;
        public static double MaxLum => 1500.0;
        public static double MinLum => 0;
        public string ProfileExtensions => null;
        public bool IsSupportProfiles => false;
        public bool IsSupportProfilePath => false;
        /// <summary>
        /// No other shown config uses code 13, so GetCalibratorType alone identifies this one.
        /// </summary>
        public int InstrumentType => 13;
        /// <summary>
        /// This is one of three shown configs that require a zero calibration, along with
        /// I1Pro2Config and I1ProConfig.
        /// </summary>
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
