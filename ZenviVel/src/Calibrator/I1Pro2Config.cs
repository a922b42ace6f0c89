/*
 * Supplies one calibrator's fixed settings: a 100 by 100 size, luminance from 0 to 1500, and type
 * code 9. Profiles are not supported, and a zero calibration is required before use.
 */
namespace ZenviVel.Calibrator
{
    public class I1Pro2Config : ICalibratorConfig
    {
        public static string CalibratorName => "X-Rite i1 BASIC Pro 2";
        public static double CalibratorWidth => 100;
        public static double CalibratorHeight => 100;
        public static double MaxLum => 1500.0;
        public static double MinLum => 0;
        public string ProfileExtensions => null;
        public bool IsSupportProfiles => false;
        public bool IsSupportProfilePath => false;
        /// <summary>
        /// I1ProConfig also uses type code 9, but unlike this config it reports profile support.
        /// </summary>
        public int InstrumentType => 9;
        /// <summary>
        /// True here, in I1Pro3Config and in I1ProConfig; every other shown config returns false.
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
