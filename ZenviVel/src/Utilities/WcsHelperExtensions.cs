using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;

namespace ZenviVel.Utilities
{
    /// <summary>
    /// The members of the client library's WcsHelper that only the app can provide: the library
    /// has no access to the app's service connection or its message helper. They are called as
    /// WcsHelper.SendUpdateMessage() and WcsHelper.SetUserDeviceProfile(...) wherever this
    /// namespace is imported.
    /// </summary>
    public static class WcsHelperExtensions
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        extension(global::PelneZaHelper.WcsHelper)
        {
            /// <summary>
            /// Tells running programs that the colour settings changed, after a profile was
            /// installed.
            /// </summary>
            public static void SendUpdateMessage()
            {
                SendMessageHelper.NotifyColorProfileChanged();
            }

            /// <summary>
            /// Switches "use my settings for this device" (UsePerUserProfiles) for the monitor on
            /// the GDI display deviceName, through the service. False when the display has no
            /// monitor or the service refuses.
            /// </summary>
            public static async Task<bool> SetUserDeviceProfile(string deviceName, bool isEnabled)
            {
                var key = GetProfileAssociationKey(deviceName);
                if (key == null)
                {
                    return false;
                }
                return await ZenviVel.PelneZa.PelneZaHelper.Instance.EnableDeviceProfile(key, isEnabled);
            }
        }

        /// <summary>
        /// The current UsePerUserProfiles value of the monitor on the GDI display deviceName; null
        /// when the display, the key or the value is missing.
        /// </summary>
        internal static bool? GetUserDeviceProfile(string deviceName)
        {
            var key = GetProfileAssociationKey(deviceName);
            if (key == null)
            {
                return null;
            }
            using var profileKey = Registry.Users.OpenSubKey(key);
            return profileKey?.GetValue("UsePerUserProfiles") is int value ? value != 0 : null;
        }

        /// <summary>
        /// The monitor's profile-association key relative to HKEY_USERS for the signed-in user:
        /// "&lt;SID&gt;\Software\Microsoft\Windows NT\CurrentVersion\ICM\ProfileAssociations\Display\&lt;instance&gt;",
        /// where the instance is the monitor's device ID from its third part on
        /// (MONITOR\ABC1234\{guid}\0001 gives {guid}\0001). Null when the display has no monitor.
        /// </summary>
        private static string GetProfileAssociationKey(string deviceName)
        {
            var device = new DISPLAY_DEVICE();
            device.cb = Marshal.SizeOf(device);
            if (!EnumDisplayDevices(deviceName, 0, ref device, 0))
            {
                return null;
            }
            var parts = device.DeviceID.Split('\\');
            if (parts.Length < 3)
            {
                return null;
            }
            var sid = WindowsIdentity.GetCurrent().User.Value;
            var instance = string.Join("\\", parts, 2, parts.Length - 2);
            return $@"{sid}\Software\Microsoft\Windows NT\CurrentVersion\ICM\ProfileAssociations\Display\{instance}";
        }
    }
}
