/*
 * Supplies one calibrator's fixed settings: a 60.50 by 68.5 size, luminance from 0 to 1500, and
 * type code 0. Profiles are supported, including profile files chosen by path with the extension
 * "edr", and no zero calibration is needed.
 */
namespace ZenviVel.Calibrator
{
    public class I1DisplayProConfig : ICalibratorConfig
    {
        public static string CalibratorName => "X-Rite i1 Display Pro";
        public static double CalibratorWidth => 60.50;
        public static double CalibratorHeight => 68.5;
        public static double MaxLum => 1500.0;
        public static double MinLum => 0;
        /// <summary>
        /// A non-null extension goes with IsSupportProfilePath true. Every shown config with a null
        /// extension reports IsSupportProfilePath false.
        /// </summary>
        public string ProfileExtensions => "edr";
        public bool IsSupportProfiles => true;
        public bool IsSupportProfilePath => true;
        public int InstrumentType => 0;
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
