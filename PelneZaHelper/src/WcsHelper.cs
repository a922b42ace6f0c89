/*
 * Wraps Windows display and color-management APIs from user32, gdi32 and mscms behind static
 * methods that report success as bool. ICC profiles are installed or uninstalled on the local
 * machine. To associate a profile with a display, or remove that association, a GDI device name is
 * first turned into an adapter LUID and source id through GetDisplayConfigBufferSizes,
 * QueryDisplayConfig and DisplayConfigGetDeviceInfo; the mscms association functions are then
 * called for the current user. Other methods read or set the calibration management state and
 * write a per-monitor UsePerUserProfiles registry value. No state is kept between calls, and each
 * association call queries the display configuration again.
 */
using System.Runtime.InteropServices;
using H.Formatters;
using H.IpcGenerators;
using Microsoft.Win32;
using PelneZaContracts.DataType;
using System.Security.Cryptography;
using System.Security.Principal;

namespace PelneZaHelper;
public static class WcsHelper
{
    /// <summary>
    /// Only QDC_ONLY_ACTIVE_PATHS is passed in this code, so inactive displays are never matched.
    /// </summary>
    public enum QueryDisplayFlags : uint
    {
        QDC_ALL_PATHS = 0x00000001,
        QDC_ONLY_ACTIVE_PATHS = 0x00000002,
        QDC_DATABASE_CURRENT = 0x00000004
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct LUID
    {
        public UInt32 LowPart;
        public Int32 HighPart;
        /// <summary>
        /// Each part prints as eight hex digits, high part first; for example, HighPart 0 and
        /// LowPart 0x1A2B give 00000000-00001A2B.
        /// </summary>
        public override string ToString()
        {
            // 以16進位顯示，幫你比對 EnumDisplayDevices 輸出格式
            return $"{HighPart:X8}-{LowPart:X8}";
        }
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct POINTL
    {
        public int x;
        public int y;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct DISPLAYCONFIG_RATIONAL
    {
        public uint Numerator;
        public uint Denominator;
        /// <summary>
        /// Returns 0 instead of dividing by zero; for example, 60000/1001 gives about 59.94.
        /// </summary>
        public double AsDouble() => Denominator == 0 ? 0 : (double)Numerator / Denominator;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct DISPLAYCONFIG_2DREGION
    {
        public uint cx;
        public uint cy;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct DISPLAYCONFIG_DESKTOP_IMAGE_INFO
    {
        public POINTL PathSourceSize;
        public RECT DesktopImageRegion;
        public RECT DesktopImageClip;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct DISPLAYCONFIG_DEVICE_INFO_HEADER
    {
        public uint type;
        public uint size;
        public LUID adapterId;
        public uint id; // DISPLAYCONFIG_PATH_TARGET_INFO.id 代表 targetId
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct DISPLAYCONFIG_MODE_INFO
    {
        public DISPLAYCONFIG_MODE_INFO_TYPE infoType;
        public UInt32 id;
        public LUID adapterId;
        public DISPLAYCONFIG_MODE_INFO_UNION modeInfo;
    }
    public enum DISPLAYCONFIG_MODE_INFO_TYPE : uint
    {
        Source = 1,
        Target = 2,
        DesktopImage = 3
    }
    /// <summary>
    /// All three members start at offset 0, so the union is as large as its biggest member. Only
    /// the member that matches the enclosing infoType holds meaningful data.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct DISPLAYCONFIG_MODE_INFO_UNION
    {
        [FieldOffset(0)]
        public DISPLAYCONFIG_TARGET_MODE targetMode;

        [FieldOffset(0)]
        public DISPLAYCONFIG_SOURCE_MODE sourceMode;

        [FieldOffset(0)]
        public DISPLAYCONFIG_DESKTOP_IMAGE_INFO desktopImageInfo;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct DISPLAYCONFIG_PATH_INFO
    {
        public DISPLAYCONFIG_PATH_SOURCE_INFO sourceInfo;
        public DISPLAYCONFIG_PATH_TARGET_INFO targetInfo;
        public uint flags;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct DISPLAYCONFIG_PATH_SOURCE_INFO
    {
        public LUID adapterId;
        public UInt32 id;       // source id
        public UInt32 modeInfoIdx;
        public UInt32 statusFlags;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct DISPLAYCONFIG_PATH_TARGET_INFO
    {
        public LUID adapterId;
        public UInt32 id;      // target id
        public UInt32 modeInfoIdx;
        public UInt32 outputTechnology;
        public UInt32 rotation;
        public UInt32 scaling;
        public UInt32 refreshRateNumerator;
        public UInt32 refreshRateDenominator;
        public UInt32 scanLineOrdering;
        /// <summary>
        /// This is marshalled as a 4-byte Win32 BOOL so that statusFlags lands at the offset the
        /// native struct expects.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool targetAvailable;
        public UInt32 statusFlags;
    }
    public enum DISPLAYCONFIG_PIXELFORMAT : uint
    {
        PIXELFORMAT_8BPP = 1,
        PIXELFORMAT_16BPP = 2,
        PIXELFORMAT_24BPP = 3,
        PIXELFORMAT_32BPP = 4,
        PIXELFORMAT_NONGDI = 5
    }
    public enum DISPLAYCONFIG_SCANLINE_ORDERING : uint
    {
        UNSPECIFIED = 0,
        PROGRESSIVE = 1,
        INTERLACED = 2,
        INTERLACED_UPPERFIELDFIRST = 3,
        INTERLACED_LOWERFIELDFIRST = 4
    }
    /// <summary>
    /// DisplayConfigGetDeviceInfo fills this struct. header.size must equal its marshalled size,
    /// and header.type selects the source-name query.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DISPLAYCONFIG_SOURCE_DEVICE_NAME
    {
        public DISPLAYCONFIG_DEVICE_INFO_HEADER header;

        /// <summary>
        /// This is a fixed buffer of 32 UTF-16 characters, because the struct uses CharSet.Unicode.
        /// The marshaller cuts the string at the first null character.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public String viewGdiDeviceName;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct DISPLAYCONFIG_SOURCE_MODE
    {
        public UInt32 width;
        public UInt32 height;
        public DISPLAYCONFIG_PIXELFORMAT pixelFormat;
        public POINTL position;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct DISPLAYCONFIG_TARGET_MODE
    {
        public DISPLAYCONFIG_VIDEO_SIGNAL_INFO targetVideoSignalInfo;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct DISPLAYCONFIG_VIDEO_SIGNAL_INFO
    {
        public UInt64 pixelRate;
        public DISPLAYCONFIG_RATIONAL hSyncFreq;
        public DISPLAYCONFIG_RATIONAL vSyncFreq;
        public DISPLAYCONFIG_2DREGION activeSize;
        public DISPLAYCONFIG_2DREGION totalSize;
        public UInt32 videoStandard;
        public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
    }
    /// <summary>
    /// cb must be set to the marshalled size before EnumDisplayDevices is called, as
    /// SetDeviceProfile does.
    /// </summary>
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
    /// <summary>
    /// CharSet.Auto selects the Unicode entry point on Windows, which matches the Unicode
    /// DISPLAY_DEVICE layout.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "EnumDisplayDevices", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

    [DllImport("mscms.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool InstallColorProfile(string pMachineName, string pProfileName);

    [DllImport("mscms.dll", EntryPoint = "UninstallColorProfileW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool UnInstallColorProfile(string pMachineName, string pProfileName);

    [DllImport("user32.dll")]
    private static extern int GetDisplayConfigBufferSizes(QueryDisplayFlags flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);
    /// <summary>
    /// The caller supplies arrays sized from GetDisplayConfigBufferSizes. Both counts are passed by
    /// ref and come back as the number of entries actually written.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern int QueryDisplayConfig(
    QueryDisplayFlags flags,
    ref uint numPathArrayElements,
    [Out] DISPLAYCONFIG_PATH_INFO[] pathInfoArray,
    ref uint numModeInfoArrayElements,
    [Out] DISPLAYCONFIG_MODE_INFO[] modeInfoArray,
    IntPtr currentTopologyId);

    [DllImport("user32.dll")]
    private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_SOURCE_DEVICE_NAME request);
    // GDI Profile API
    public static bool InstallIccProfile(string profileName)
    {
        // A null machine name targets the local computer. Any exception from the native call, such
        // as a missing DLL, becomes false, the same result as a failed install.
        bool bResult = false;
        try
        {
            bResult = InstallColorProfile(null, profileName);
        }
        catch (Exception ex)
        {
            return false;
        }
        return bResult;
    }
    public static bool UnInstallIccProfile(string profile)
    {
        // This follows the same pattern as InstallIccProfile: it targets the local machine, and
        // any exception becomes false.
        bool bResult = false;
        try
        {
            bResult = UnInstallColorProfile(null, profile);
        }
        catch (Exception ex)
        {
            return false;
        }
        return bResult;
    }

    /// <summary>
    /// Queries in two steps: it asks for buffer sizes, allocates the arrays, then fills them with
    /// active paths and modes. It returns null when QueryDisplayConfig fails or when no Source
    /// mode's GDI name matches deviceName. The TargetId in the result holds the matching Source
    /// mode's id.
    /// </summary>
    public static (LUID AdapterId, uint TargetId)? GetLUIDFromDeviceName(string deviceName)
    {
        uint pathCount = 0, modeCount = 0;
        GetDisplayConfigBufferSizes(QueryDisplayFlags.QDC_ONLY_ACTIVE_PATHS, out pathCount, out modeCount);


        DISPLAYCONFIG_PATH_INFO[] paths = new DISPLAYCONFIG_PATH_INFO[pathCount];
        DISPLAYCONFIG_MODE_INFO[] modes = new DISPLAYCONFIG_MODE_INFO[modeCount];

        int result = QueryDisplayConfig(QueryDisplayFlags.QDC_ONLY_ACTIVE_PATHS,
            ref pathCount, paths, ref modeCount, modes, IntPtr.Zero);
        if (result != 0)
        {
            return null;
        }

        // The loop stops at the modeCount returned by QueryDisplayConfig, which can be smaller
        // than the allocated array, so unused trailing entries are not read.
        for (int i = 0; i < modeCount; i++)
        {
            var mode = modes[i];
            // Writes one console line for every mode, Source or not, before filtering.
            Console.WriteLine($"[{i}] infoType: {mode.infoType}, id: {mode.id}, adapterId: {mode.adapterId}");

            // Only Source modes have a GDI device name to compare, so Target and DesktopImage
            // entries are skipped.
            if (mode.infoType != DISPLAYCONFIG_MODE_INFO_TYPE.Source)
                continue;

            var sourceName = new DISPLAYCONFIG_SOURCE_DEVICE_NAME();
            sourceName.header.size = (uint)Marshal.SizeOf<DISPLAYCONFIG_SOURCE_DEVICE_NAME>();
            sourceName.header.adapterId = mode.adapterId;
            sourceName.header.id = mode.id;
            // Type 1 asks for the source's GDI name. adapterId and id come from the same mode
            // entry so that the lookup addresses that source.
            sourceName.header.type = 1; // DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME

            int nameResult = DisplayConfigGetDeviceInfo(ref sourceName);
            // string.Equals compares ordinally and case-sensitively, and the first matching source
            // is returned.
            if (nameResult == 0 && sourceName.viewGdiDeviceName.Equals(deviceName))
            {
                return (mode.adapterId, mode.id);
            }
        }

        return null;
    }

    public static bool AssociateDisplay(string profile, string deviceName)
    {
        var luidInfo = GetLUIDFromDeviceName(deviceName);
        if (luidInfo.HasValue)
        {
            // Creates the association for the current user only, sets the profile as the default,
            // and does not mark it as advanced color. The source id found above is passed as the
            // sourceID argument.
            var result = ColorProfileAddDisplayAssociation(WCS_PROFILE_MANAGEMENT_SCOPE.WCS_PROFILE_MANAGEMENT_SCOPE_CURRENT_USER, profile, luidInfo.Value.AdapterId, luidInfo.Value.TargetId, true, false);
            // Treats a return of 0 as success; any other value becomes false.
            return result == 0;
        }
        else return false;
    }
    [DllImport("mscms.dll", CharSet = CharSet.Unicode)]
    private static extern int ColorProfileAddDisplayAssociation(WCS_PROFILE_MANAGEMENT_SCOPE scope, string profileName,
        LUID targetAdapterID, UInt32 sourceID, [MarshalAs(UnmanagedType.Bool)] bool setAsDefault, [MarshalAs(UnmanagedType.Bool)] bool associateAsAdvancedColor);

    [DllImport("mscms.dll", CharSet = CharSet.Unicode)]
    private static extern int ColorProfileRemoveDisplayAssociation(WCS_PROFILE_MANAGEMENT_SCOPE scope, string profileName,
        LUID targetAdapterID, UInt32 sourceID, [MarshalAs(UnmanagedType.Bool)] bool associateAsAdvancedColor);
    public enum WCS_PROFILE_MANAGEMENT_SCOPE : Int32
    {
        WCS_PROFILE_MANAGEMENT_SCOPE_SYSTEM_WIDE = 0,
        WCS_PROFILE_MANAGEMENT_SCOPE_CURRENT_USER = 1
    }

    [DllImport("Mscms.dll", SetLastError = true)]
    private static extern bool WcsSetCalibrationManagementState(bool enabled);
    [DllImport("Mscms.dll", SetLastError = true)]
    private static extern bool WcsGetCalibrationManagementState(out bool bIsEnabled);
    /// <summary>
    /// Calls gdi32 UpdateICMProfile with bUpdateRegistry true and returns its result unchanged.
    /// </summary>
    public static bool IccProfileUpdate(string deviceName, string profilePath)
    {
        return UpdateICMProfile(deviceName, profilePath, true);
    }
    public static bool RemoveAssociateDisplay(string profile, string deviceName)
    {
        var luidInfo = GetLUIDFromDeviceName(deviceName);
        if (luidInfo.HasValue)
        {
            // Uses the same current-user scope and a false advanced-color flag as
            // AssociateDisplay, so it targets the same kind of association that method creates.
            var result = ColorProfileRemoveDisplayAssociation(
                WCS_PROFILE_MANAGEMENT_SCOPE.WCS_PROFILE_MANAGEMENT_SCOPE_CURRENT_USER,
                profile,
                luidInfo.Value.AdapterId,
                luidInfo.Value.TargetId,
                false
            );
            return result == 0;
        }
        return false;
    }

    [DllImport("gdi32.dll", SetLastError = true)]
    private static extern bool UpdateICMProfile(
    string pDeviceName,
    string pProfileName,
    bool bUpdateRegistry);





/// <summary>
/// Returns false both when management is disabled and when the query fails, so a caller cannot tell
/// the two cases apart.
/// </summary>
public static bool GetWscManagementEnabled ()
    {
        bool bIsEnabled = false;
        if (WcsGetCalibrationManagementState(out bIsEnabled))
        {
            return bIsEnabled;
        }
        return false;
    }
    /// <summary>
    /// Passes through the native success flag; the new state is not read back.
    /// </summary>
    public static bool SetWcsManagementEnabled(bool bIsEnabled)
    {
        if (WcsSetCalibrationManagementState(bIsEnabled))
        {
            return true;
        }
        return false;
    }
    //  control color management for each monitor devices.
    public static bool SetDeviceProfile(string deviceName, bool IsEnabled)
    {
        // With a device name as lpDevice, index 0 asks for the first device attached to that name.
        // The method returns false if this lookup fails. An ArgumentException from
        // BuildProfileAssociationKey is not caught and reaches the caller.
        DISPLAY_DEVICE devInfo = new DISPLAY_DEVICE();
        devInfo.cb = Marshal.SizeOf(devInfo);
        if (EnumDisplayDevices(deviceName, 0, ref devInfo, 0))
        {
            Console.WriteLine("邏輯名稱: " + devInfo.DeviceName +", 型號: " + devInfo.DeviceString);
            Console.WriteLine("  DeviceID : " + devInfo.DeviceID);
            Console.WriteLine("  DeviceKey: " + devInfo.DeviceKey);
            using (RegistryKey? hKey = Registry.CurrentUser.OpenSubKey(BuildProfileAssociationKey(devInfo.DeviceID), true))
            {
                // The key is opened writable, and a missing key returns false instead of being
                // created. An exception from SetValue also returns false.
                if (hKey == null) return false; 
                try
                {
                    //0:各裝置共用設定檔，1:使用獨立設定檔
                    hKey.SetValue("UsePerUserProfiles", IsEnabled?1:0);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Builds a path under ICM ProfileAssociations\Display by dropping the first two
    /// backslash-separated segments of the DeviceID and keeping the rest. For
    /// MONITOR\ABC1234\{guid}\0001 there are four parts, and the appended instance is {guid}\0001.
    /// </summary>
    private static string BuildProfileAssociationKey(string deviceId)
    {
        if (string.IsNullOrWhiteSpace(deviceId))
            throw new ArgumentException("deviceId 不可為空", nameof(deviceId));

        // 拆成: \\ 、 VEN_xxx 、 DEV_xxx... 、 {guid} 、 1.0000
        var parts = deviceId.Split('\\');
        // Fewer than three segments leaves no instance part to keep, so the input is rejected.
        if (parts.Length < 3)
            throw new ArgumentException("deviceId 格式不正確", nameof(deviceId));

        // 類型 = 第二段
        string deviceType = parts[1];

        // 實例 = 從第三段開始，整個拼在一起
        string deviceInstance = string.Join("\\", parts, 2, parts.Length - 2);

        // 組出註冊表路徑
        string path =
            $@"Software\Microsoft\Windows NT\CurrentVersion\ICM\ProfileAssociations\Display\\" +
            $@"{deviceInstance}";

        // The path is relative to a hive; SetDeviceProfile opens it under Registry.CurrentUser.
        return path;
    }

}
