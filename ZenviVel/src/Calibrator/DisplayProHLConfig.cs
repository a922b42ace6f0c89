/*
 * Supplies one calibrator's fixed settings through ICalibratorConfig: a 60.50 by 68.5 size, a
 * luminance range from 0 to 10000, and type code 0. Profiles are supported, including files chosen
 * by path with the extension "edr", and no zero calibration is needed.
 */
namespace ZenviVel.Calibrator
{
    public class DisplayProHLConfig : ICalibratorConfig
    {
        public static string CalibratorName => "Calibrite Display Pro HL";
        public static double CalibratorWidth => 60.50;
        public static double CalibratorHeight => 68.5;
        /// <summary>
        /// Apart from the name, this upper limit of 10000 is the only value that differs from
        /// DisplayPlusHLConfig, which stops at 3000.
        /// </summary>
        public static double MaxLum => 10000.0;
        public static double MinLum => 0;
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
