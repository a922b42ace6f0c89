/*
 * Placeholder config for when no instrument is chosen. Its name is a localized prompt, both
 * luminance limits are 0, the type code is -1, and profile support and profile paths are both off.
 */
namespace ZenviVel.Calibrator
{
    public class DummyConfig : ICalibratorConfig
    {
        /// <summary>
        /// Read from the resource class on every access rather than stored, so GetCalibratorName
        /// returns the resource value current at call time.
        /// </summary>
        public static string CalibratorName => Language.Resource.string_please_select_calibrator;
        public static double CalibratorWidth => 100.0;
        public static double CalibratorHeight => 100.0;
        public static double MaxLum => 0.0;
        public static double MinLum => 0.0;
        public string ProfileExtensions => null;
        public bool IsSupportProfiles => false;
        public bool IsSupportProfilePath => false;
        /// <summary>
        /// -1 is also the starting value of OtherCalibratorConfig.OtherCalibratorType.
        /// </summary>
        public int InstrumentType => -1;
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
