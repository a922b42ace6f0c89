/*
 * Wraps Windows Color System, display-configuration and terminal-services calls to install or
 * remove ICC profiles, attach them to a monitor, switch calibration management and set a per-user
 * registry flag. A display is located by its GDI device name. GetLUIDFromDeviceName scans the
 * active display configuration for that name and returns the adapter LUID and source id that
 * AssociateDisplay and RemoveAssociateDisplay pass to mscms. Registry paths under HKEY_USERS start
 * with the console user's SID. GetActiveUserSid builds that SID from the session's user and domain
 * names, which GetWtsInfo reads.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace PelneZa.AdvancedColorManager
{
    public static class WcsHelper
    {
        #region WTSQuerySessionInformation structure
        /// <summary>
        /// Allocates a native buffer that the caller must release with WTSFreeMemory; GetWtsInfo
        /// does this after copying the string out.
        /// </summary>
        [DllImport("wtsapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool WTSQuerySessionInformation(
            IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out int pBytesReturned);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        static extern void WTSFreeMemory(IntPtr pointer);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int WTSGetActiveConsoleSessionId();
        #endregion

        #region EnumDisplayDevice structure

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);


        /// <summary>
        /// Used with EnumDisplayDevices. Before the call, cb must hold the structure size in bytes.
        /// The fixed string lengths set the native layout, so changing them shifts every later
        /// field.
        /// </summary>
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
        #endregion

        #region WcsAsscociateColorProfileWithDevice structure
        [DllImport("mscms.dll", EntryPoint = "InstallColorProfileW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool InstallColorProfile(string pMachineName, string pProfileName);

        [DllImport("mscms.dll", EntryPoint = "UninstallColorProfileW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool UnInstallColorProfile(string pMachineName, string pProfileName);

        [DllImport("user32.dll")]
        private static extern int GetDisplayConfigBufferSizes(QueryDisplayFlags flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

        [DllImport("user32.dll")]
        private static extern int QueryDisplayConfig(QueryDisplayFlags flags, ref uint numPathArrayElements, [Out] DISPLAYCONFIG_PATH_INFO[] pathInfoArray, ref uint numModeInfoArrayElements, [Out] DISPLAYCONFIG_MODE_INFO[] modeInfoArray, IntPtr currentTopologyId);

        [DllImport("user32.dll")]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_SOURCE_DEVICE_NAME request);

        [DllImport("mscms.dll", CharSet = CharSet.Unicode)]
        private static extern int ColorProfileAddDisplayAssociation(
            WCS_PROFILE_MANAGEMENT_SCOPE scope,
            string profileName,
            LUID targetAdapterID,
            uint sourceID,
            [MarshalAs(UnmanagedType.Bool)] bool setAsDefault,
            [MarshalAs(UnmanagedType.Bool)] bool associateAsAdvancedColor);

        [DllImport("mscms.dll", CharSet = CharSet.Unicode)]
        private static extern int ColorProfileRemoveDisplayAssociation(
            WCS_PROFILE_MANAGEMENT_SCOPE scope,
            string profileName,
            LUID targetAdapterID,
            uint sourceID,
            [MarshalAs(UnmanagedType.Bool)] bool associateAsAdvancedColor);

        [DllImport("Mscms.dll", SetLastError = true)]
        static extern bool WcsSetCalibrationManagementState(bool enabled);

        [DllImport("Mscms.dll", SetLastError = true)]
        private static extern bool WcsGetCalibrationManagementState(out bool bIsEnabled);

        /// <summary>
        /// Locally unique adapter identifier. It is compared field by field against what
        /// QueryDisplayConfig reports, so field order and widths must match the native struct.
        /// </summary>
        public struct LUID
        {
            public UInt32 LowPart;
            public Int32 HighPart;

            /// <summary>
            /// Prints HighPart then LowPart as eight hex digits each; HighPart 0 and LowPart 0x1A2B
            /// give "00000000-00001A2B".
            /// </summary>
            public override string ToString()
            {
                return $"{HighPart:X8}-{LowPart:X8}";
            }
        }

        public struct DISPLAYCONFIG_RATIONAL
        {
            public uint Numerator;
            public uint Denominator;

            /// <summary>
            /// Guards against a zero denominator by returning 0. For example, 60000/1001 gives
            /// about 59.94.
            /// </summary>
            public double AsDouble()
            {
                return Denominator == 0 ? 0 : Numerator / (double)Denominator;
            }
        }

        public struct DISPLAYCONFIG_2DREGION
        {
            public uint cx;
            public uint cy;
        }
        public struct DISPLAYCONFIG_DESKTOP_IMAGE_INFO
        {
            public POINTL PathSourceSize;
            public RECT DesktopImageRegion;
            public RECT DesktopImageClip;
        }
        public struct DISPLAYCONFIG_DEVICE_INFO_HEADER
        {
            public uint type;
            public uint size;
            public LUID adapterId;
            public uint id;
        }

        public struct DISPLAYCONFIG_MODE_INFO
        {
            public DISPLAYCONFIG_MODE_INFO_TYPE infoType;
            public uint id;
            public LUID adapterId;
            public DISPLAYCONFIG_MODE_INFO_UNION modeInfo;
        }

        public enum DISPLAYCONFIG_MODE_INFO_TYPE : uint
        {
            Source = 1,
            Target = 2,
            DesktopImage = 3,
        }

        /// <summary>
        /// Which member holds data depends on the enclosing DISPLAYCONFIG_MODE_INFO.infoType:
        /// Source means sourceMode, Target means targetMode, DesktopImage means desktopImageInfo.
        /// Reading any other member gives reinterpreted bytes.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct DISPLAYCONFIG_MODE_INFO_UNION
        {
            // All elements of a union have offset zero.
            // Only one element can be used at any time.

            [FieldOffset(0)]
            public DISPLAYCONFIG_TARGET_MODE targetMode;
            [FieldOffset(0)]
            public DISPLAYCONFIG_SOURCE_MODE sourceMode;
            [FieldOffset(0)]
            public DISPLAYCONFIG_DESKTOP_IMAGE_INFO desktopImageInfo;
        }

        /// <summary>
        /// Plain sequential structs; the marshaller copies fields in declaration order, so the
        /// order must not change.
        /// </summary>
        public struct DISPLAYCONFIG_PATH_INFO
        {
            public DISPLAYCONFIG_PATH_SOURCE_INFO sourceInfo;
            public DISPLAYCONFIG_PATH_TARGET_INFO targetInfo;
            public uint flags;
        }

        public struct DISPLAYCONFIG_PATH_SOURCE_INFO
        {
            public LUID adapterId;
            public uint id;
            public uint modeInfoIdx;
            public uint statusFlags;
        }

        public struct DISPLAYCONFIG_PATH_TARGET_INFO
        {
            public LUID adapterId;
            public uint id;
            public uint modeInfoIdx;
            public uint outputTechnology;
            public uint rotation;
            public uint scaling;
            public uint refreshRateNumerator;
            public uint refreshRateDenominator;
            public uint scanLineOrdering;
            /// <summary>
            /// Marshalled as a four-byte BOOL so that statusFlags keeps its native offset.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool targetAvailable;
            public uint statusFlags;
        }

        public enum DISPLAYCONFIG_PIXELFORMAT : uint
        {
            PIXELFORMAT_8BPP = 1,
            PIXELFORMAT_16BPP = 2,
            PIXELFORMAT_24BPP = 3,
            PIXELFORMAT_32BPP = 4,
            PIXELFORMAT_NONGDI = 5,
        }

        public enum DISPLAYCONFIG_SCANLINE_ORDERING : uint
        {
            UNSPECIFIED = 0,
            PROGRESSIVE = 1,
            INTERLACED = 2,
            INTERLACED_UPPERFIELDFIRST = (INTERLACED | 1),
            INTERLACED_LOWERFIELDFIRST = 4,
        }

        /// <summary>
        /// Unicode char set makes the 32-character name a wide-character buffer, which matches the
        /// size written into header.size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DISPLAYCONFIG_SOURCE_DEVICE_NAME
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string viewGdiDeviceName;
        }

        public struct DISPLAYCONFIG_SOURCE_MODE
        {
            public uint width;
            public uint height;
            public DISPLAYCONFIG_PIXELFORMAT pixelFormat;
            public POINTL position;
        }

        public struct DISPLAYCONFIG_TARGET_MODE
        {
            public DISPLAYCONFIG_VIDEO_SIGNAL_INFO targetVideoSignalInfo;
        }

        public struct DISPLAYCONFIG_VIDEO_SIGNAL_INFO
        {
            public ulong pixelRate;
            public DISPLAYCONFIG_RATIONAL hSyncFreq;
            public DISPLAYCONFIG_RATIONAL vSyncFreq;
            public DISPLAYCONFIG_2DREGION activeSize;
            public DISPLAYCONFIG_2DREGION totalSize;

            public uint videoStandard;
            public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
        }

        public struct POINTL
        {
            public Int32 x;
            public Int32 y;
        }

        /// <summary>
        /// Values are passed straight to GetDisplayConfigBufferSizes and QueryDisplayConfig as
        /// native flags.
        /// </summary>
        public enum QueryDisplayFlags : uint
        {
            QDC_ALL_PATHS = 0x00000001,
            QDC_ONLY_ACTIVE_PATHS = 0x00000002,
            QDC_DATABASE_CURRENT = 0x00000004,
        }

        public struct RECT
        {
            public Int32 left;
            public Int32 top;
            public Int32 right;
            public Int32 bottom;
        }


        public enum WCS_PROFILE_MANAGEMENT_SCOPE
        {
            WCS_PROFILE_MANAGEMENT_SCOPE_SYSTEM_WIDE = 0,
            WCS_PROFILE_MANAGEMENT_SCOPE_CURRENT_USER = 1
        }
        #endregion
        /// <summary>
        /// A null machine name targets the local machine. Any managed exception from the call, such
        /// as a missing DLL, is reported as false, the same as a native failure.
        /// </summary>
        public static bool InstallIccProfile(string profileName)
        {
            bool ret = false;
            try
            {
                ret = InstallColorProfile(null, profileName);
            }
            catch (Exception)
            {
                return false;
            }
            return ret;
        }

        /// <summary>
        /// Same contract as InstallIccProfile: true only when the native uninstall succeeds.
        /// </summary>
        public static bool UnInstallIccProfile(string profile)
        {
            bool ret = false;
            try
            {
                ret = UnInstallColorProfile(null, profile);
            }
            catch (Exception)
            {
                return false;
            }
            return ret;
        }

        /// <summary>
        /// Returns the adapter LUID and source id of the active source whose GDI name equals
        /// deviceName (ordinal, case-sensitive), or null if no source matches or the query fails.
        /// </summary>
        public static (LUID, uint)? GetLUIDFromDeviceName(string deviceName)
        {
            uint pathCount = 0, modeCount = 0;
            GetDisplayConfigBufferSizes(QueryDisplayFlags.QDC_ONLY_ACTIVE_PATHS, out pathCount, out modeCount);

            var paths = new DISPLAYCONFIG_PATH_INFO[pathCount];
            var modes = new DISPLAYCONFIG_MODE_INFO[modeCount];
            // QueryDisplayConfig writes back how many entries it filled, so the loop below uses
            // the updated modeCount.
            var result = QueryDisplayConfig(QueryDisplayFlags.QDC_ONLY_ACTIVE_PATHS, ref pathCount, paths, ref modeCount, modes, IntPtr.Zero);
            if (0 != result)
                return null;

            for (int i = 0; i < (int)modeCount; i++)
            {
                var info = modes[i];
                // Writes every mode entry to the console, including entries that are not sources.
                Console.WriteLine($"[{i}] infoType: {info.infoType}, id: {info.id}, adapterId: {info.adapterId}");

                // Only source modes carry a source id that DisplayConfigGetDeviceInfo can turn
                // into a GDI device name.
                if (info.infoType != DISPLAYCONFIG_MODE_INFO_TYPE.Source)
                    continue;

                var srcName = new DISPLAYCONFIG_SOURCE_DEVICE_NAME();
                // The size must describe the whole request struct so the native side knows how
                // much it may write.
                srcName.header.size = (uint)Marshal.SizeOf<DISPLAYCONFIG_SOURCE_DEVICE_NAME>();
                srcName.header.adapterId = info.adapterId;
                srcName.header.id = info.id; // 必須指定正確的 id
                srcName.header.type = 1;
                var opCode = DisplayConfigGetDeviceInfo(ref srcName);
                // A failed lookup for one source does not stop the scan; the loop goes on to the
                // next mode.
                if (opCode == 0
                    && srcName.viewGdiDeviceName.Equals(deviceName))
                {
                    return (info.adapterId, info.id);
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the profile to the display's current-user associations and marks it as default, as
        /// a standard (not advanced-color) association. It returns true only on a zero HRESULT and
        /// false when the device name resolves to no active source.
        /// </summary>
        public static bool AssociateDisplay(string profile, string deviceName)
        {
            var luidInfo = GetLUIDFromDeviceName(deviceName);

            if (luidInfo is not null)
            {
                var (luid, id) = luidInfo.Value;
                int result = ColorProfileAddDisplayAssociation(WCS_PROFILE_MANAGEMENT_SCOPE.WCS_PROFILE_MANAGEMENT_SCOPE_CURRENT_USER,
                    profile, luid, id, true, false);

                return result == 0;
            }
            return false;
        }

        /// <summary>
        /// Removes only the standard, non-advanced-color association from the current-user scope;
        /// the result convention matches AssociateDisplay.
        /// </summary>
        public static bool RemoveAssociateDisplay(string profile, string deviceName)
        {
            var luidInfo = GetLUIDFromDeviceName(deviceName);

            if (luidInfo is not null)
            {
                var (luid, id) = luidInfo.Value;
                int result = ColorProfileRemoveDisplayAssociation(WCS_PROFILE_MANAGEMENT_SCOPE.WCS_PROFILE_MANAGEMENT_SCOPE_CURRENT_USER,
                    profile, luid, id, false);

                return result == 0;
            }
            return false;
        }

        /// <summary>
        /// Check Wcs Management enabled or not
        /// </summary>
        /// <returns>The result of Wcs Management</returns>
        public static bool GetWscManagementEnabled()
        {
            // When the native call fails, false is returned, so a failed query cannot be told
            // apart from management being off.
            bool bEnabled = false;
            if (WcsGetCalibrationManagementState(out bEnabled))
            {
                return bEnabled;
            }
            return false;
        }

        /// <summary>
        /// Enable or disable Wcs Management.
        /// </summary>
        /// <param name="bIsEnabled">Enable Wcs Management or not.</param>
        /// <returns>The result of Set Wcs Management.</returns>
        public static bool SetWcsManagementEnabled(bool bIsEnabled)
        {
            // Returns the native success flag unchanged; the new state is not read back.
            if (WcsSetCalibrationManagementState(bIsEnabled))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Setting per-user color calibration profile.
        /// </summary>
        public static bool SetDeviceProfile(string devicePath, bool IsEnabled, ILogger logger)
        {
            // devicePath is relative to HKEY_USERS, so it must start with a user SID such as the
            // one GetActiveUserSid returns. CreateSubKey opens the key writable and creates any
            // missing parts.
            using (RegistryKey key = Registry.Users.CreateSubKey(devicePath, true))
            {
                try
                {
                    // Stored as a DWORD of 1 or 0; only this write is inside the try, and its
                    // failure is logged and returned as false.
                    key.SetValue("UsePerUserProfiles", IsEnabled ? 1 : 0);
                }
                catch (Exception ex)
                {
                    logger?.LogError(ex, "Set Value failed");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a path under the active user's ICM display associations from everything after the
        /// second backslash of deviceId. For example, "A\B\C\D" yields model "C\D". The SID is
        /// resolved first, so a missing session throws before deviceId is checked.
        /// </summary>
        private static string BuildProfileAssociationKey(string deviceId)
        {
            var sid = GetActiveUserSid();

            if (string.IsNullOrWhiteSpace(deviceId))
                throw new ArgumentException("deviceId 不可為空", nameof(deviceId));

            var parts = deviceId.Split('\\');
            // At least three segments are needed so that a model part remains after skipping the
            // first two.
            if (parts.Length < 3)
                throw new ArgumentException("deviceId 格式不正確", nameof(deviceId));


            string vendor = parts[1];
            string model = string.Join("\\", parts.Skip(2));
            var baseKey = $@"{sid}\Software\Microsoft\Windows NT\CurrentVersion\ICM\ProfileAssociations\Display\\{model}";
            return baseKey;
        }

        /// <summary>
        /// Maps the user logged on at the physical console to a SID string of the form "S-1-5-...".
        /// It throws when no console session exists, when the user name is empty, or when Translate
        /// cannot map the account.
        /// </summary>
        public static string GetActiveUserSid()
        {
            int sessionId = WTSGetActiveConsoleSessionId();
            // WTSGetActiveConsoleSessionId reports no attached console session as 0xFFFFFFFF,
            // which reads as -1 here.
            if (sessionId == -1)
                throw new Exception("找不到有效的使用者 Session");

            var username = GetWtsInfo(sessionId, WTS_INFO_CLASS.WTSUserName);
            var domain = GetWtsInfo(sessionId, WTS_INFO_CLASS.WTSDomainName);

            if (string.IsNullOrEmpty(username))
                throw new Exception("無法取得使用者名稱");

            // The domain may be null when WTS returns nothing for it; NTAccount then resolves the
            // bare user name.
            var account = new NTAccount(domain, username);
            var sid = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
            return sid.ToString();
        }

        /// <summary>
        /// Returns the requested session string, or null when the query fails or returns one byte
        /// or less.
        /// </summary>
        internal static string GetWtsInfo(int sessionId, WTS_INFO_CLASS infoClass)
        {
            if (WTSQuerySessionInformation(IntPtr.Zero, sessionId, infoClass, out var ptr, out var size) && size > 1)
            {
                // The string is copied into managed memory before the native buffer is freed, so
                // the returned value stays valid.
                string info = Marshal.PtrToStringUni(ptr);
                WTSFreeMemory(ptr);
                return info;
            }
            return null;
        }

        /// <summary>
        /// The numeric values must match the native WTS_INFO_CLASS entries, because they are passed
        /// as the info-class argument unchanged.
        /// </summary>
        internal enum WTS_INFO_CLASS
        {
            WTSUserName = 5,
            WTSDomainName = 7
        }
    }
}
