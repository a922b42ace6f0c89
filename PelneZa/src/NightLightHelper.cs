using Microsoft.Win32;
using AppNightLight = ZenviVel.Utilities.NightLightHelper;

namespace PelneZa
{
    /// <summary>
    /// The app's night light switch, for the user of the given SID: the same blob, in that user's
    /// hive.
    /// </summary>
    public static class NightLightHelper
    {
        public static bool GetNightStatus(string sid)
        {
            using var key = Registry.Users.OpenSubKey($@"{sid}\{AppNightLight._nightLightRegPath}");
            return key?.GetValue("Data") is byte[] data && AppNightLight.checkNightLightStatus(data);
        }

        /// <summary>
        /// False when the user has no night light state to switch.
        /// </summary>
        public static bool SetNightStatus(string sid, bool status)
        {
            using var key = Registry.Users.OpenSubKey($@"{sid}\{AppNightLight._nightLightRegPath}", true);
            if (key?.GetValue("Data") is not byte[] data)
            {
                return false;
            }
            key.SetValue("Data", AppNightLight.setNightightStatus(data, status), RegistryValueKind.Binary);
            return true;
        }
    }
}
