/*
 * Defines the contract every calibrator config meets, plus two data classes built on it.
 * ICalibratorConfig exposes profile flags, a type code and Get methods. Its static properties
 * belong to the interface itself, so same-named statics in the config classes only hide them, and
 * per-config values are reached through the Get methods. CalibratorConnectParameter picks a config
 * by its display name, and CalibratorProfile says which profile to use, compared according to its
 * ProfileType.
 */
using System;

namespace ZenviVel.Calibrator
{
    public interface ICalibratorConfig
    {
        /// <summary>
        /// Reading these statics through the interface gives String.Empty or 0, not any config's
        /// values.
        /// </summary>
        public static string CalibratorName { get; } = String.Empty;
        public static double CalibratorWidth { get; } 
        public static double CalibratorHeight { get; }

        public static double MaxLum { get; }
        public static double MinLum { get; }
        
        string ProfileExtensions { get; }
        bool IsSupportProfiles { get; }
        bool IsSupportProfilePath { get; }
        bool IsNeedZeroCalibration { get; }
        bool IsSupportProfileAuto { get; }

        int InstrumentType { get; }

        string GetCalibratorName();
        int GetCalibratorType();
        double GetCalibratorWidth();
        double GetCalibrtorHeight();
        double GetMaxLum();
        double GetMinLum();
    }

    public class CalibratorConnectParameter
    {
        /// <summary>
        /// Kept when no name is given or when the given name matches nothing.
        /// </summary>
        public ICalibratorConfig InstrumentType { get; set; } = new I1DisplayProConfig();
        public CalibratorConnectParameter() { }
        public CalibratorConnectParameter(string calibratorName)
        {
            // Searches only the full external list, and the first name match wins. A null
            // calibratorName matches nothing here and then throws at the Equals call below.
            foreach(var config in ExternCalibratorHelper.GetExternalCalibrators())
            {
                if (config.GetCalibratorName().Equals(calibratorName))
                {
                    InstrumentType = config;
                    break;
                }
            }
            // Checked after the loop, so the embedded name replaces any earlier match or the
            // default.
            if (calibratorName.Equals(EmbeddedConfig.CalibratorName)) InstrumentType = new EmbeddedConfig(8);
        }

        public CalibratorProfile Profile { get; set; }
    }

    public class CalibratorProfile: IEquatable<CalibratorProfile>
    {
        
        public CalibratorProfileType ProfileType { get; set; } = CalibratorProfileType.TYPE_AUTO;
        public int ProfileIndexType { set; get; } = 0;
        public string ProfileName { set; get; } = "Auto";
        public int ProfileChannel { set; get; } = 0;
        public string ProfilePath { set; get; } = string.Empty;

        /// <summary>
        /// Profiles of different ProfileType are never equal. TYPE_INDEX compares channel and name
        /// but ignores ProfileIndexType. TYPE_AUTO treats any two profiles as equal, for example
        /// names "Auto" and "X". TYPE_PATH compares paths ordinally, and any other type gives
        /// false.
        /// </summary>
        public bool Equals(CalibratorProfile other)
        {
            if (other == null) return false;
            if (ProfileType != other.ProfileType) return false;
            switch(ProfileType) {
                case CalibratorProfileType.TYPE_INDEX:
                    return ProfileChannel == other.ProfileChannel && ProfileName.Equals(other.ProfileName);
                case CalibratorProfileType.TYPE_AUTO:
                    return true;
                case CalibratorProfileType.TYPE_PATH:
                    return ProfilePath.Equals(other.ProfilePath);
            }
            return false;
        }
    }
}
