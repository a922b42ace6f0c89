/*
 * Describes one measuring instrument as fixed values: a display name, width and height, a
 * luminance range, and flags for profile support and zero calibration. The static properties give
 * these values without an instance. The Get methods return the same values to code that holds an
 * ICalibratorConfig.
 */
namespace ZenviVel.Calibrator
{
    public class CR250Config : ICalibratorConfig
    {
        public static string CalibratorName => "Colorimetry Research CR-250";
        public static double CalibratorWidth => 100;
        public static double CalibratorHeight => 100;
        /// <summary>
        /// GetMaxLum and GetMinLum return these two limits, so the luminance range runs from 0.02
        /// to 154000.
        /// </summary>
        public static double MaxLum => 154000;
        public static double MinLum => 0.02;
        public string? ProfileExtensions => null;
        public bool IsSupportProfiles => true;
        public bool IsSupportProfilePath => false;
        /// <summary>
        /// GetCalibratorType passes this code through unchanged.
        /// </summary>
        public int InstrumentType => 10;// CR250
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
