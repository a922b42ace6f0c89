using Microsoft.Win32;
using System;

namespace PelneZaContracts.DataType
{
    /// <summary>
    /// Where each product line's app is installed and what its program is called; the service and
    /// its agent start the app, the agent and the scheduled tasks from there.
    /// </summary>
    public static class AppInfoHelper
    {
        private static string GetRegistryKey(ProductLine? product) =>
            product == ProductLine.Medical ? @"SOFTWARE\BRIVERIA\BriveriaCalibration" : @"SOFTWARE\BRIVERIA\BriveriaZenviVel";

        /// <summary>
        /// The InstallPath the installer wrote, else the folder of this program.
        /// </summary>
        public static string GetInstallPath(ProductLine? product)
        {
            using var key = Registry.LocalMachine.OpenSubKey(GetRegistryKey(product));
            return key?.GetValue("InstallPath") is string path && path != string.Empty ? path : AppContext.BaseDirectory;
        }

        public static string GetAppName(ProductLine? product) =>
            product == ProductLine.Medical ? "BriveriaCalibration.exe" : "ZenviVel.exe";
    }
}
