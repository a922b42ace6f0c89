/*
 * Generic config for instruments not given their own class. It has a 0 by 0 size, luminance from 0
 * to 10000 and no profile support, and it reads its type code from a static field instead of a
 * constant.
 */
namespace ZenviVel.Calibrator
{
    internal class OtherCalibratorConfig : ICalibratorConfig
    {
        public static string CalibratorName => "Other Calibrators";
        public static double CalibratorWidth => 0;
        public static double CalibratorHeight => 0;
        public string ProfileExtensions => null;
        public bool IsSupportProfiles => false;
        public bool IsSupportProfilePath => false;
        public static double MaxLum => 10000.0;
        public static double MinLum => 0;
        public int InstrumentType => OtherCalibratorType;
        public bool IsNeedZeroCalibration => false;
        public bool IsSupportProfileAuto => true;
        /// <summary>
        /// Public, mutable and shared by every instance. Assigning it changes what all
        /// OtherCalibratorConfig objects return from InstrumentType and GetCalibratorType at once;
        /// it starts at -1.
        /// </summary>
        public static int OtherCalibratorType = -1;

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
