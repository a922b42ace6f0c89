/*
 * Supplies one calibrator's fixed settings: a 60 by 60 size, luminance from 0 to 10000, and type
 * code 17. Profiles are supported but not chosen by file path, and no zero calibration is needed.
 */
namespace ZenviVel.Calibrator
{
    /// <summary>
    /// ExternCalibratorHelper returns a list holding only a new instance of this class when the
    /// display model is null or its ManufacturerId is not "AUS".
    /// </summary>
    public class MCA02Config : ICalibratorConfig
    {
        public static string CalibratorName => "ValtaTro CaliContrO MCA02";
        public static double CalibratorWidth => 60.0;
        public static double CalibratorHeight => 60.0;
        public static double MaxLum => 10000.0;
        public static double MinLum => 0;
        public string ProfileExtensions => null;
        public bool IsSupportProfiles => true;
        public bool IsSupportProfilePath => false;
        public int InstrumentType => 17;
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
