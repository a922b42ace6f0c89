/*
 * Reads or switches the Windows colour filter of the user with the given SID, through the DWORD
 * Active under the colour filtering key in that user's hive.
 */
using Microsoft.Win32;

namespace PelneZa
{
    /// <summary>
    /// The Windows colour filter of one user, switched in that user's hive.
    /// </summary>
    public static class ColorFilterHelper
    {
        private const string ColorFilteringPath = @"Software\Microsoft\ColorFiltering";

        public static bool SetColorFilterStatus(string sid, bool isEnable)
        {
            using var key = Registry.Users.CreateSubKey($@"{sid}\{ColorFilteringPath}", true);
            key.SetValue("Active", isEnable ? 1 : 0, RegistryValueKind.DWord);
            return true;
        }

        public static bool GetColorFilterStatus(string sid)
        {
            using var key = Registry.Users.OpenSubKey($@"{sid}\{ColorFilteringPath}");
            // A missing key or value, or any value other than 1, reads as off.
            return key?.GetValue("Active") is int active && active == 1;
        }
    }
}
