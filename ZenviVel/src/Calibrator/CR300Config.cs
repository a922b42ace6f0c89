/*
 * Supplies one calibrator's fixed settings through ICalibratorConfig: a 100 by 100 size, a
 * luminance range from 0.02 up to 154000, and type code 15. Profiles are supported but are not
 * chosen by file path, and no zero calibration is needed.
 */
namespace ZenviVel.Calibrator
{
    public class CR300Config : ICalibratorConfig
    {
        public static string CalibratorName => "Colorimetry Research CR-300";
        public static double CalibratorWidth => 100.0;
        public static double CalibratorHeight => 100.0;
        public static double MaxLum => 154000.0;
        public static double MinLum => 0.02;
        public string ProfileExtensions => null;
        public bool IsSupportProfiles => true;
        public bool IsSupportProfilePath => false;
        public int InstrumentType => 15;
        public bool IsNeedZeroCalibration => false;
        public bool IsSupportProfileAuto => true;
        /// <summary>
        /// An ICalibratorConfig reference cannot reach the static properties above, so callers
        /// holding the interface read these values only through the Get methods.
        /// </summary>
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
