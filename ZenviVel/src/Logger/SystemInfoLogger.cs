/*
 * Builds a support zip. AchieveLog empties the export folder, copies application logs into it,
 * adds a dxdiag text report and a USB device tree, copies service and calibration data folders,
 * and zips the folder to the destination. The zip is taken last, from whatever the folder holds at
 * that point.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Utilities;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace ZenviVel.Logger
{
    public static class SystemInfoLogger
    {
        /// <summary>
        /// Waits for dxdiag to exit, so its report is complete before this returns and before
        /// AchieveLog zips the folder.
        /// </summary>
        public static void ExportAllSystemLog(ILogger logger = null)
        {
            try
            {
                // dxdiag /t writes a text report to the given path; a null process result skips
                // the wait.
                using (var dxdiag = Process.Start("dxdiag", $"/t {Path.Combine(FileHelper.ExportLogPath, "dxdiagInfo.txt")}"))
                {
                    dxdiag?.WaitForExit();
                }
                ExportUsbTreeInfo();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so AchieveLog goes on to zip without these
                // reports.
                logger?.LogError(ex, "Export log error.");
            }
        }

        private static void ExportUsbTreeInfo()
        {
            File.WriteAllText(Path.Combine(FileHelper.ExportLogPath, "usbTreeInfo.txt"), UsbTreeLogger.GetUSBDeviceTree());
        }

        public static bool AchieveLog(string dest, ILogger logger = null)
        {
            // The listing runs before the try, so an error reading the log folder reaches the
            // caller instead of returning false. The newest log is chosen by descending file name.
            var files = Directory.GetFiles(FileHelper.AppLogPath, "Log_*.txt");
            var latestUi = files.OrderByDescending(f => f).FirstOrDefault();

            try
            {
                FileHelper.CleanTempDir(FileHelper.ExportLogPath);
                if (latestUi == null)
                {
                    logger?.LogError("No log file found.");
                }
                else
                {
                    // The newest log is copied twice: once as ApplicationLog.txt and again under
                    // its own name along with the rest.
                    CopyLog(latestUi, FileHelper.ExportLogPath + "ApplicationLog.txt");
                    foreach (var file in files)
                    {
                        CopyLog(file, Path.Combine(FileHelper.ExportLogPath, Path.GetFileName(file)));
                    };
                }

                ExportAllSystemLog(logger: logger);

                var servicePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", "CalibrationService");
                var appLogPath = Path.Combine(FileHelper.ExportLogPath, "AppLogs");
                var coreLogPath = Path.Combine(FileHelper.ExportLogPath, "CoreLogs");
                var tempLogPath = Path.Combine(FileHelper.ExportLogPath, "Temp");
                // The service folder's contents go into the export root, while the other three
                // folders each get their own subfolder.
                FileHelper.DirectoryCopy(servicePath, FileHelper.ExportLogPath, true, logger: logger);
                FileHelper.DirectoryCopy(FileHelper.CalibrationLogPath, appLogPath, true, logger: logger);
                FileHelper.DirectoryCopy(FileHelper.CoreLogPath, coreLogPath, true, logger: logger);
                FileHelper.DirectoryCopy(FileHelper.WorkingTempPath, tempLogPath, true, logger: logger);

                // CreateFromDirectory throws if the destination exists, so any old archive is
                // removed first.
                if (File.Exists(dest))
                    File.Delete(dest);

                ZipFile.CreateFromDirectory(FileHelper.ExportLogPath, dest);

                return true;
            }
            catch (Exception ex)
            {
                logger?.LogError($"Achieve log error. {ex.Message}");
                logger?.LogError(ex.StackTrace);
                return false;
            }
        }

        public static bool CopyLog(string src, string dest)
        {
            using (var dstStream = new FileStream(dest, FileMode.Create, FileAccess.ReadWrite))
            using (var srcStream = new FileStream(src, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                srcStream.CopyTo(dstStream);        
            }
            return true;
        }
    }
}
