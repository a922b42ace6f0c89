/*
 * Builds the folder paths the application uses under the machine-wide application data folder,
 * plus a report folder under My Documents, and creates them in InitialFolder. IsSafeFilename and
 * GetSafeFilePath form a guard: a name is first checked against patterns, then combined with an
 * existing base folder and required to still resolve inside it. The read, write, delete and
 * per-monitor path helpers pass through this guard, and most first strip directories with
 * Path.GetFileName. Path properties are recomputed on every access. The remaining members copy,
 * clean or delete folder trees, hash files and derive folder names.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Appointment;
using ZenviVel.Models;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace ZenviVel.Utilities;

public static class FileHelper
{
    /// <summary>
    /// Segment constants are relative and end in a backslash, and the path properties chain them.
    /// For example, AppLogPath is CommonApplicationData + base segment + Log\AppLog\.
    /// </summary>
    private static readonly string _appDataBasePath = "BRIVERIA\\ZenviVel\\";
    private static readonly string _logPath = "Log\\";
    private static readonly string _appLog = "AppLog\\";
    private static readonly string _coreLog = "CoreLog\\";
    private static readonly string _calibrationLog = "CalibrationLog\\";
    private static readonly string _correlationPath = "Correlation\\";
    private static readonly string _exportLogPath = "ExportLog\\";
    private static readonly string _tempPath = "Temp\\";
    private static readonly string _userTemp = "UserTemp\\";
    private static readonly string _presetModeTemp = "PresetTemp\\";
    private static readonly string _softwareCalTemp = "SoftwareCalTemp\\";
    private static readonly string _reportTemp = "ReportTemp\\";
    private static readonly string _uniformityPath = "Uniformity\\";
    private static readonly string _uploadTemp = "Upload\\";
    private static readonly string _selfKReportTemp = "SelfKReportTemp\\";

    private static readonly string _targetPath = "Target\\";
    private static readonly string _monitorSettingBasePath = "Data\\";
    private static readonly string _appointmentPath = "Appointment\\";
    private static readonly string _cloudAppointmentPath = "CloudAppointment\\";

    private static readonly string _webData = "WebData\\";
    private static readonly string _imageData = "Image\\";
    private static readonly string _cloudTask= "CloudTask\\";
    private static readonly string _updateTemp = "Update\\";
    private static readonly string _config = "Config\\";

    private static readonly string _asset = "Asset\\";
    private static readonly string _reportPath = "Report\\";
    private static readonly string _models = "Models\\";

    private static readonly string _configFileName = "ColorCenter.cfg";
    private static readonly string _poArtV2LogFile = "tmp\\0\\HITTraceLog.txt";

    /// <summary>
    /// Matches a leading slash or backslash, a backslash followed by any one character and another
    /// backslash, ".." with a separator before or after it, and a letter followed by a colon
    /// anywhere, ignoring case.
    /// </summary>
    private static readonly Regex TraversalRegex = new Regex("(^[\\\\/])|(\\\\.\\\\)|([\\\\/]\\.\\.)|(\\.\\.[\\\\/])|([A-Za-z]:)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    /// <summary>
    /// Allows only ASCII letters, digits, braces, dot, underscore, hyphen and space. Separators,
    /// colons and non-ASCII characters therefore fail. For example, "{id}.json" passes and
    /// "a/b.json" does not.
    /// </summary>
    private static readonly Regex SafeNameRegex = new Regex("^[A-Za-z0-9{}._\\- ]+$", RegexOptions.Compiled);

    public static string HITCalibrationData => "CalData"; //HIT校正檔
    public static string HITCalibrationReport => "ColorCalibrationReport.txt"; //HIT校正報告
    public static string ICCProfileName => "iccProfile"; //ICC Profile名稱

    public static string CalibrationResultFile => "result.json";

    /// <summary>
    /// Based on CommonApplicationData, so every path built from it is machine-wide rather than per
    /// user.
    /// </summary>
    public static string AppDataBasePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _appDataBasePath);
    /// <summary>
    /// Log restore path
    /// </summary>
    public static string LogPath => Path.Combine(AppDataBasePath, _logPath);

    /// <summary>
    /// App Log path
    /// </summary>
    public static string AppLogPath => Path.Combine(LogPath, _appLog);

    /// <summary>
    /// PQA Core log path
    /// </summary>
    public static string CoreLogPath => Path.Combine(LogPath, _coreLog);

    /// <summary>
    /// 校正過程log path
    /// </summary>
    public static string CalibrationLogPath => Path.Combine(LogPath, _calibrationLog);

    /// <summary>
    /// 量測過程log path
    /// </summary>
    public static string CorrelationLogPath => Path.Combine(CalibrationLogPath, _correlationPath);

    /// <summary>
    /// 導出log檔路徑
    /// </summary>
    public static string ExportLogPath => Path.Combine(LogPath, _exportLogPath);
    /// <summary>
    /// 系統暫存路徑
    /// </summary>
    public static string WorkingTempPath => Path.Combine(LogPath, _tempPath);

    /// <summary>
    /// 上傳暫存檔路徑
    /// </summary>
    public static string UploadTempPath => Path.Combine(WorkingTempPath, _uploadTemp);

    /// <summary>
    /// 產生的初始暫存檔路徑
    /// </summary>
    public static string PresetTempPath => Path.Combine(WorkingTempPath, _presetModeTemp);

    /// <summary>
    /// 產生校正用暫存檔路徑
    /// </summary>
    public static string SoftwareCalTempPath => Path.Combine(WorkingTempPath, _softwareCalTemp);

    /// <summary>
    /// User模式暫存檔路徑
    /// </summary>
    public static string UserTempPath => Path.Combine(WorkingTempPath, _userTemp);

    /// <summary>
    /// Report暫存檔路徑
    /// </summary>
    public static string ReportTempPath => Path.Combine(WorkingTempPath, _reportTemp);

    public static string UniformityPath => Path.Combine(WorkingTempPath, _uniformityPath);

    /// <summary>
    /// SelfkReport Template暫存檔路徑
    /// </summary>
    public static string SelfKReportTempPath => Path.Combine(WorkingTempPath, _selfKReportTemp);
    /// <summary>
    /// 機台設定基底路徑
    /// </summary>
    public static string MonitorSettingBasePath => Path.Combine(AppDataBasePath, _monitorSettingBasePath);

    /// <summary>
    /// Target結果路徑
    /// </summary>
    public static string TargetPath => Path.Combine(AppDataBasePath, _targetPath);

    /// <summary>
    /// CloudTask存放路徑
    /// </summary>
    public static string CloudTaskPath => Path.Combine(AppDataBasePath, _cloudTask);
    
    /// <summary>
    /// 工單存放路徑
    /// </summary>
    public static string AppointmentPath => Path.Combine(AppDataBasePath, _appointmentPath);

    /// <summary>
    /// 雲端工單存放路徑
    /// </summary>
    public static string CloudAppointmentPath => Path.Combine(AppDataBasePath, _cloudAppointmentPath);
    /// <summary>
    /// web 影音解說來源
    /// </summary>
    public static string WebDataPath => Path.Combine(AppDataBasePath, _webData);

    /// <summary>
    /// 圖片檔來源
    /// </summary>
    public static string ImagePath => Path.Combine(AppDataBasePath, _imageData);

    /// <summary>
    /// Update 暫存檔路徑
    /// </summary>
    public static string UpdateTempPath => Path.Combine(AppDataBasePath, _updateTemp);

    /// <summary>
    /// Tutorial檔案路徑
    /// </summary>
    public static string AssetPath => Path.Combine(AppDataBasePath, _asset);
    /// <summary>
    /// 報告檔案路徑
    /// </summary>
    public static string ReportDefaultPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), _reportPath);
    /// <summary>
    /// 設定檔資料夾路徑
    /// </summary>
    public static string ConfigPath => Path.Combine(AppDataBasePath, _config);
    /// <summary>
    /// 設定檔路徑
    /// </summary>
    public static string ConfigFilePath => Path.Combine(ConfigPath, _configFileName);
    /// <summary>
    /// Check Folder exist or not, create if not exist.
    /// </summary>
    /// <param name="logger"></param>
    /// <returns></returns>
    public static bool InitialFolder(ILogger? logger = null)
    {
        // Parents are created before children, and the first exception stops the remaining folders
        // and returns false after logging. SelfKReportTempPath is not among the folders created
        // here.
        try
        {
            if (!Directory.Exists(AppDataBasePath))
            {
                Directory.CreateDirectory(AppDataBasePath);
            }

            if (!Directory.Exists(LogPath))
            {
                Directory.CreateDirectory(LogPath);
            }

            if (!Directory.Exists(AppLogPath))
            {
                Directory.CreateDirectory(AppLogPath);
            }

            if (!Directory.Exists(CoreLogPath))
            {
                Directory.CreateDirectory(CoreLogPath);
            }

            if (!Directory.Exists(CalibrationLogPath))
            {
                Directory.CreateDirectory(CalibrationLogPath);
            }

            if (!Directory.Exists(CorrelationLogPath))
            {
                Directory.CreateDirectory(CorrelationLogPath);
            }

            if (!Directory.Exists(ExportLogPath))
            {
                Directory.CreateDirectory(ExportLogPath);
            }

            if (!Directory.Exists(WorkingTempPath))
            {
                Directory.CreateDirectory(WorkingTempPath);
            }

            if (!Directory.Exists(UploadTempPath))
            {
                Directory.CreateDirectory(UploadTempPath);
            }

            if (!Directory.Exists(PresetTempPath))
            {
                Directory.CreateDirectory(PresetTempPath);
            }

            if (!Directory.Exists(UniformityPath))
            {
                Directory.CreateDirectory(UniformityPath);
            }

            if (!Directory.Exists(UserTempPath))
            {
                Directory.CreateDirectory(UserTempPath);
            }

            if (!Directory.Exists(SoftwareCalTempPath))
            {
                Directory.CreateDirectory(SoftwareCalTempPath);
            }

            if (!Directory.Exists(ReportTempPath))
            {
                Directory.CreateDirectory(ReportTempPath);
            }

            if (!Directory.Exists(MonitorSettingBasePath))
            {
                Directory.CreateDirectory(MonitorSettingBasePath);
            }

            if (!Directory.Exists(TargetPath))
            {
                Directory.CreateDirectory(TargetPath);
            }

            if (!Directory.Exists(AppointmentPath))
            {
                Directory.CreateDirectory(AppointmentPath);
            }

            if (!Directory.Exists(CloudAppointmentPath))
            {
                Directory.CreateDirectory(CloudAppointmentPath);
            }

            if (!Directory.Exists(ImagePath))
            {
                Directory.CreateDirectory(ImagePath);
            }

            if (!Directory.Exists(CloudTaskPath))
            {
                Directory.CreateDirectory(CloudTaskPath);
            }

            if (!Directory.Exists(WebDataPath))
            {
                Directory.CreateDirectory(WebDataPath);
            }

            if (!Directory.Exists(UpdateTempPath))
            {
                Directory.CreateDirectory(UpdateTempPath);
            }

            if (!Directory.Exists(AssetPath))
            {
                Directory.CreateDirectory(AssetPath);
            }

            // ReportDefaultPath is under the current user's Documents folder, not under the shared
            // base.
            if (!Directory.Exists(ReportDefaultPath))
            {
                Directory.CreateDirectory(ReportDefaultPath);
            }

            if (!Directory.Exists(ConfigPath))
            {
                Directory.CreateDirectory(ConfigPath);
            }

            return true;
        }
        catch (Exception e)
        {
            logger?.LogError(e, "Exception Occurred.");
            return false;
        }
    }

    public static bool IsSafeFilename(string filename)
    {
        // The three checks run in order: blank names, then any TraversalRegex match, then anything
        // outside SafeNameRegex. For example, "report 1.json" passes, "..\x" fails the second
        // check and "a|b" fails the third.
        if (string.IsNullOrWhiteSpace(filename)) return false;

        // 防止路徑跳脫 (如 ../ 或 .\)
        // 防止絕對路徑 (如 C:\ 或 /root/)
        if (TraversalRegex.IsMatch(filename)) return false;

        // 檢查是否包含特殊字元或注入攻擊
        if (!SafeNameRegex.IsMatch(filename)) return false;

        return true;
    }

    /// <summary>
    /// 防路徑跳脫
    /// </summary>
    /// <param name="basePath"></param>
    /// <param name="safeFilename"></param>
    /// <returns></returns>
    /// <exception cref="UnauthorizedAccessException"></exception>
    /// <exception cref="DirectoryNotFoundException"></exception>
    /// <returns></returns>
    public static string GetSafeFilePath(string basePath, string safeFilename)
    {
        // Failures throw instead of returning a value: UnauthorizedAccessException for a bad name
        // or an escaping path, and DirectoryNotFoundException for a missing base. Callers must
        // catch these types.
        if (!IsSafeFilename(safeFilename))
            throw new UnauthorizedAccessException("Unsafe file name detected.");

        // 先取得絕對目錄路徑
        string fullBase = Path.GetFullPath(basePath);
        // The base must already exist and is never created here. GetMonitorSettingPath and the
        // other helpers therefore depend on InitialFolder having run first.
        if (!Directory.Exists(fullBase))
            throw new DirectoryNotFoundException("Base folder does not exist.");

        // 合成路徑
        string fullPath = Path.Combine(fullBase, safeFilename);
        // 標準化
        string finalPath = Path.GetFullPath(fullPath);

        // 檢查是否在異地位置
        if (!finalPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
            throw new UnauthorizedAccessException("Path traversal detected.");

        return finalPath;
    }

    /// <summary>
    /// 讀文字檔
    /// </summary>
    /// <param name="basePath"></param>
    /// <param name="filename"></param>
    /// <param name="logger"></param>
    /// <returns></returns>
    public static string? SafeReadAllText(string basePath, string filename, ILogger? logger = null)
    {
        try
        {
            // Path.GetFileName drops any directory part before validation, so "sub\x.txt" reads
            // x.txt directly from basePath. A missing file and any failure both return null, so
            // null alone does not say which occurred.
            string rFilename = Path.GetFileName(filename);
            string safeFile = GetSafeFilePath(basePath, rFilename);

            if (System.IO.File.Exists(safeFile))
                return System.IO.File.ReadAllText(safeFile);
            else
                return null;
        }
        catch (Exception e)
        {
            logger?.LogError(e, "Read All text failed.");
            return null;
        }
    }

    public static bool SafeWriteAllText(string data, string basePath, string filename, ILogger? logger = null)
    {
        try
        {
            // Creates or overwrites the file. A missing base folder or unsafe name makes
            // GetSafeFilePath throw, which is logged and returns false.
            string rFilename = Path.GetFileName(filename);
            string safeFile = GetSafeFilePath(basePath, rFilename);

            System.IO.File.WriteAllText(safeFile, data);
            return true;
        }
        catch (Exception e)
        {
            logger?.LogError(e, "WtiteAllText failed.");
            return false;
        }

    }

    public static bool CleanTempDir(string path, bool recursion = true, ILogger? logger = null)
    {
        try
        {
            // A missing folder is created empty. For an existing folder, its top-level files are
            // deleted and, when recursion is true, its subfolders are removed with their contents;
            // the folder itself is kept. With recursion false, subfolders and their files remain.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            else
            {
                var tempDir = new DirectoryInfo(path);
                foreach (var file in tempDir.GetFiles())
                {
                    // A read-only file makes Delete throw, which stops the cleanup partway and
                    // returns false.
                    file.Delete(); // 先清掉檔案
                }

                if (recursion)
                {
                    foreach (var dir in tempDir.GetDirectories())
                    {
                        dir.Delete(true); // 再進行資料夾的清除
                    }
                }
            }
        }
        catch (Exception ex)
        {
            logger?.LogError("Exception Occurred. " + ex.Message);
            logger?.LogError(ex.StackTrace);
            return false;
        }

        return true;
    }

    public static bool CheckMonitorSettingPath(string modelName, string sn, ILogger? logger = null)
    {
        try
        {
            // An unsafe model or serial, or a missing setting base, makes GetMonitorSettingPath
            // throw; this is logged and returns false.
            var settingPath = GetMonitorSettingPath(modelName, sn);
            if (!Directory.Exists(settingPath))
            {
                Directory.CreateDirectory(settingPath);
            }
        }
        catch (Exception ex)
        {
            logger?.LogError(ex, "Exception Occurred.");
            logger?.LogError(ex.StackTrace);
            return false;
        }

        return true;
    }

    public static string GetMonitorSettingPath(string modelName, string sn)
    {
        // The folder name is the model and serial joined by an underscore, so "ModelA" and "001"
        // give ModelA_001. GetFileName keeps only the text after the last separator, and the
        // result must still pass IsSafeFilename, so a space is allowed but a colon is not.
        string safeFolder = Path.GetFileName(modelName + "_" + sn);
        string fullBase = Path.GetFullPath(MonitorSettingBasePath);
        return GetSafeFilePath(fullBase, safeFolder);
    }

    public static void CopyUniformityData(string newPath)
    {
        // Copies every file below UniformityPath, including subfolders, overwriting existing
        // files. Each destination is made by replacing the UniformityPath prefix in the path text.
        // Because UniformityPath ends in a backslash, newPath must end in one too: for example,
        // C:\Out\ maps ...\Uniformity\a.csv to C:\Out\a.csv. File.Copy does not create folders,
        // and nothing here catches exceptions.
        foreach (var dirPath in Directory.GetFiles(UniformityPath, "*.*", SearchOption.AllDirectories))
        {
            System.IO.File.Copy(dirPath, dirPath.Replace(UniformityPath, newPath), true);
        }
    }

    public static string GetHistoryPath(HistoryModel history)
    {
        // Each field is cut to its last path segment. The monitor folder Data\<model>_<sn> is then
        // resolved, and the history name is validated inside it. Both the setting base and that
        // monitor folder must exist, or DirectoryNotFoundException is thrown to the caller.
        string rModelName = Path.GetFileName(history.ModelName);
        string safeFile = Path.GetFileName(history.HistoryName);
        string rSN = Path.GetFileName(history.SerialNumber);

        string fullBase = Path.GetFullPath(GetMonitorSettingPath(rModelName, rSN));
        return GetSafeFilePath(fullBase, safeFile);
    }

    /// <summary>
    /// Copy Directory
    /// </summary>
    /// <param name="sourceDirName"></param>
    /// <param name="destDirName"></param>
    /// <param name="copySubDirs"></param>
    /// <returns></returns>
    /// <exception cref="DirectoryNotFoundException"></exception>
    public static bool DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs, ILogger? logger = null)
    {
        // Copies the top-level files, overwriting same-named ones, then recurses into each
        // subfolder when copySubDirs is set. The result is false if any level hit an IOException.
        // A missing source throws DirectoryNotFoundException, which is an IOException, so it is
        // caught here and returns false; other exception types propagate.
        try
        {
            //Source
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            // The subfolder list is read before destDirName is created, so a destination inside
            // the source that did not yet exist is not copied into itself at this level.
            DirectoryInfo[] dirs = dir.GetDirectories();

            //目標目錄
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            //取得目錄底下檔案資料
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                //把檔案複製到指定的目標目錄
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, true);
            }

            bool isAllCopied = true;
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // The logger is not passed down, so failures in subfolders are not logged.
                    // A failed subfolder does not stop the others from being copied.
                    if (!DirectoryCopy(subdir.FullName, temppath, copySubDirs))
                    {
                        isAllCopied = false;
                    }
                }
            }

            return isAllCopied;
        }
        catch (IOException ex)
        {
            logger?.LogError(ex, "Exception Occurred");
            return false;
        }
    }

    public static bool RecursiveDelete(DirectoryInfo baseDir, ILogger? logger = null)
    {
        try
        {
            // A null directory gives false, and one that does not exist gives true. Child folders
            // are deleted depth-first before this folder's files, and read-only flags are cleared
            // so Delete accepts the files.
            if ( baseDir == null)
                return false;
            if (!baseDir.Exists)
                return true;
            foreach (var childDir in baseDir.EnumerateDirectories())
                RecursiveDelete(childDir);
            var files = baseDir.GetFiles();
            foreach (var file in files)
            {
                file.IsReadOnly = false;
                file.Delete();
            }
            baseDir.Delete();
            return true;
        }
        catch (IOException ex)
        {
            logger?.LogError(ex, "Exception Occurred.");
            return false;
        }
    }

    public static bool DeleteAppointment(AppointmentData appointment, ILogger? logger = null)
    {
        try
        {
            // Deletes <ID>.json from the appointment folder if it is present; a missing file still
            // returns true. The ID is not passed through Path.GetFileName, so it must pass
            // IsSafeFilename as given. The UnauthorizedAccessException for an unsafe ID is not an
            // IOException, so it reaches the caller.
            string fullBase = Path.GetFullPath(FileHelper.AppointmentPath);
            var safeFile = appointment.ID + ".json";
            var filePath = GetSafeFilePath(fullBase, safeFile);

            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.Delete(filePath);
            }
            return true;
        }
        catch (IOException ex)
        {
            logger?.LogError(ex, "Exception Occurred.");
            return false;
        }
    }

    public static bool DeleteCloudAppointment(string id, ILogger? logger = null)
    {
        try
        {
            string fullBase = Path.GetFullPath(FileHelper.CloudAppointmentPath);
            // GetFileName keeps only the part after the last separator, so "x/abc" becomes
            // abc.json. File.Delete does nothing for a missing file, so no existence check is
            // needed.
            string safeFile = Path.GetFileName(id + ".json");
            var filePath = GetSafeFilePath(fullBase, safeFile);

            System.IO.File.Delete(filePath);
            return true;
        }
        catch (IOException ex)
        {
            logger?.LogError(ex, "Exception Occurred.");
            return false;
        }
    }
    public static string GetSHA256(string filePath, ILogger? logger = null)
    {
        try
        {
            using SHA256 sha256 = SHA256.Create();
            using FileStream stream = System.IO.File.OpenRead(filePath);
            // Streams the file through SHA-256 and returns 64 lowercase hex characters once
            // BitConverter's dashes are removed. Any failure, including a missing file, is logged
            // and returns an empty string.
            byte[] hashBytes = sha256.ComputeHash(stream);
            return BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
        }
        catch (Exception ex)
        {
            logger?.LogError(ex, "GetSHA256 failed. " + ex.Message);
            return string.Empty;
        }
    }

    // 檢查 targetPath 是否位於 basePath 內
    public static bool IsPathContainedInBase(string basePath, string targetPath)
    {
        // Any trailing separator is removed from the base and exactly one is appended. So C:\Data
        // contains C:\Data\x but not C:\Data2\x, and the base itself does not count as contained.
        // Both paths are made absolute first, so ".." segments are resolved before the
        // case-insensitive comparison.
        var basePathNoSep = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar);
        var targetFullPath = Path.GetFullPath(targetPath);

        return targetFullPath.StartsWith(basePathNoSep + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
    }

    // 獲取目錄名稱，該目錄應該是presetMode的父目錄
    public static string GetPesetModeDirectoryName(string filePath)
    {
        // Returns the name of the folder two levels above the file; for example,
        // C:\A\Mode1\Sub\f.json gives Mode1. Null or empty input, a path with no folder two levels
        // up, and any exception all give an empty string.
        if (string.IsNullOrEmpty(filePath))
        {
            return string.Empty;
        }

        try
        {
            // 1. 獲取檔案擁有目錄
            var fileDirectory = Path.GetDirectoryName(filePath);
            if (fileDirectory == null)
            {
                return string.Empty;
            }

            // 2. 獲取父目錄
            var directoryInfo = new DirectoryInfo(fileDirectory);
            var parentDirectory = directoryInfo.Parent;

            if (parentDirectory == null)
            {
                return string.Empty;
            }

            // 3. 回傳該目錄名稱
            return parentDirectory.Name;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
