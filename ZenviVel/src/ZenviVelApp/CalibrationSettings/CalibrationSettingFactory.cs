/*
 * Maps a monitor model name to the shared setting object that holds its slider ranges and options.
 * Several names point to one object, and any other name, null included, falls back to the PA27UCX
 * setting.
 */
using System.Collections.Generic;
using ZenviVel.CalibrationSetting;

namespace ZenviVel.ZenviVelApp.CalibrationSettings
{
    public static class CalibrationSettingFactory
    {
        /// <summary>
        /// The fields are readonly but the lists themselves are not, and settings return them
        /// directly, so an edit to either list reaches every setting that uses it.
        /// </summary>
        public static readonly List<string> MedicalColorTemperatureTickLabel = new List<string>() { "5000", "6000", "7000", "8000", "9000", "10000", "11000", "12000" };
        public static readonly List<string> ProArtColorTemperatureTickLabel = new List<string>() { "4000", "5000", "6000", "7000", "8000", "9000", "10000" };

        public static ICalibrationSetting GetCalibrationSetting(string modelName)
        {
            // Matching is exact and case sensitive: "pa32uce" or "PA32UCE " matches no case and
            // gets the default.
            switch (modelName)
            {
                case "PA32UCE":
                    return PA32UCESetting.Instance;
                case "PA27UCGE":
                    return PA27UCGESetting.Instance;
                case "PA32KCX":
                    return PA32KCXSetting.Instance;
                // Stacked labels fall through to one return, so these five names all get the
                // PA32UCDM setting.
                case "PA32UCDMR":
                case "PA32UCDMR-K":
                case "PA27UCDMR":
                case "PA27USD":
                case "PA32UCDM":
                    return PA32UCDMSetting.Instance;
                case "PA32USD":
                    return PA32USDSetting.Instance;
                case "PA24US":
                    return PA24USSetting.Instance;
                case "PA32UCXR":
                    return PA32UCXRSetting.Instance;
                case "PA27DCE":
                    return PA27DCESetting.Instance;
                case "PA32DC":
                    return PA32DCSetting.Instance;
                case "PA32UCG":
                case "PA32UCR":
                    return PA32UCGSetting.Instance;
                case "PA32UCX":
                    return PA32UCXSetting.Instance;
                case "PA27UCX":
                    return PA27UCXSetting.Instance;
                case "PQ22UC":
                    return PQ22UCSetting.Instance;
                case "MH3281A":
                case "HA3281A":
                    return MH3281ASetting.Instance;
                case "HA2441A":
                case "MH2441A":
                    return MH2441ASetting.Instance;
                case "MH2741A":
                case "HA2741A":
                    return MH2741ASetting.Instance;
                // These seven PQ names share one PQSeriesSettings instance.
                case "PQ099":
                case "PQ09U":
                case "PQ09CF":
                case "PQ09UC":
                case "PQ079":
                case "PQ07U":
                case "PQ07UC":
                    return PQSeriesSettings.Instance;

            }
            // Reached for any unmatched name, so "ABC" yields the same object as "PA27UCX".
            return PA27UCXSetting.Instance;
        }
    }
}
