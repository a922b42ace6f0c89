/*
 * Describes one measuring instrument as fixed values: a display name, a ruler-measured width and
 * height, a luminance range, a profile file extension, and flags for profile, profile-path and
 * zero-calibration support. The static properties give these values without an instance. The Get
 * methods return the same values to code that holds an ICalibratorConfig.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace ZenviVel.Calibrator
{
    /*
            Instrument Type
            0 - Auto detect
            1 - Spectrolino
            2 - Spectroscan
            3 - DTP20
            4 - OptiCal
            5 - DTP22
            6 - DTP41
            7 - CA210
            8 - DTP51
            9 - DTP43
            10 - CR250
            11 - K10
            12 - CR100
     */
    public class ColorCheckerDisplayPlusConfig: ICalibratorConfig
    {
        public static string CalibratorName => "Calibrite ColorChecker Display Plus";
        public static double CalibratorWidth => 60.5; // measure by ruler on real device
        public static double CalibratorHeight => 68.5; // measure by ruler on real device
        public static double MaxLum => 2000.0;
        /// <summary>
        /// GetMinLum and GetMaxLum return these limits, so the luminance range runs from 0.0 to
        /// 2000.0.
        /// </summary>
        public static double MinLum => 0.0;
        /// <summary>
        /// The instrument configs above have a null extension and no profile-path support, while
        /// this one names an extension and enables both.
        /// </summary>
        public string? ProfileExtensions => "edr";
        public bool IsSupportProfiles => true;
        public bool IsSupportProfilePath => true;
        /// <summary>
        /// GetCalibratorType returns 0, the auto-detect entry of the table above, rather than a
        /// code for one model.
        /// </summary>
        public int InstrumentType => 0; //auto detect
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
