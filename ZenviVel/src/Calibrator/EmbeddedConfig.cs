/*
 * Config for a built-in instrument whose type code can vary per object. The constructor stores the
 * code, 8 by default, and SetInstrumentType may replace it; after that, InstrumentType and
 * GetCalibratorType report the new code. Size and luminance (100 by 100, 0 to 1500) are instance
 * properties here, and only the name is static.
 */
namespace ZenviVel.Calibrator
{
    public class EmbeddedConfig : ICalibratorConfig
    {
        public EmbeddedConfig(int instrument = 8) {
            instrumentIndex = instrument;
        }
        private int instrumentIndex;
        /// <summary>
        /// CalibratorConnectParameter compares a requested name with this string to build
        /// EmbeddedConfig(8).
        /// </summary>
        public static string CalibratorName => "Embedded Calibrator";
        public double CalibratorWidth => 100.0;
        public double CalibratorHeight => 100.0;
        public double MaxLum => 1500.0;
        public double MinLum => 0.0;
        public string ProfileExtensions => null;
        public bool IsSupportProfiles => false;
        public bool IsSupportProfilePath => false;
        public int InstrumentType => instrumentIndex;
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

        /// <summary>
        /// Changes this object in place, so every holder of the same reference sees the new code.
        /// </summary>
        public void SetInstrumentType(int type) { instrumentIndex = type; }
    }
}
