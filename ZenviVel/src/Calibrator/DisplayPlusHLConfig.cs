/*
 * Supplies one calibrator's fixed settings through ICalibratorConfig: a 60.50 by 68.5 size, a
 * luminance range from 0 to 3000, and type code 0. Profiles are supported, including profile files
 * chosen by path with the extension "edr", and no zero calibration is needed.
 */
namespace ZenviVel.Calibrator
{
    public class DisplayPlusHLConfig : ICalibratorConfig
    {
        public static string CalibratorName => "Calibrite Display Plus HL";
        public static double CalibratorWidth => 60.50;
        public static double CalibratorHeight => 68.5;
        public static double MaxLum => 3000.0;
        public static double MinLum => 0;
        public string ProfileExtensions => "edr";
        public bool IsSupportProfiles => true;
        public bool IsSupportProfilePath => true;
        /// <summary>
        /// DisplayProHLConfig, I1DisplayProConfig and I1DisplayProPlusConfig also use type code 0,
        /// so callers that must tell these apart use the name, as CalibratorConnectParameter does.
        /// </summary>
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
