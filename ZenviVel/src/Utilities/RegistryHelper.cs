/*
 * Looks up the install folder from the InstallPath value under a fixed HKEY_LOCAL_MACHINE key.
 */
using Microsoft.Win32;

namespace ZenviVel.Utilities
{
    public static class RegistryHelper
    {
        static readonly string mRegistryKeyBase = @"SOFTWARE\BRIVERIA\BriveriaZenviVel";
        public static string? InstalledPath
        {
            get
            {
                var regBase = Registry.LocalMachine.OpenSubKey(mRegistryKeyBase);
                // A missing key returns null, whereas a missing or empty InstallPath falls back to
                // the app's base directory, so callers must handle both outcomes.
                if (regBase is null)
                {
                    return null;
                }
                var path = regBase.GetValue("InstallPath") as string;
                if (path is not null && path != string.Empty)
                {
                    return path;
                }
                else
                {

                    return AppDomain.CurrentDomain.BaseDirectory;
                }
            }
        }


    }
}
