using System.Diagnostics;
using System.Runtime.InteropServices;
using PelneZaContracts.DataType;

namespace PelneZaHelper;

/// <summary>
/// The agent that the service starts in the signed-in user's session, as
/// "&lt;secret&gt; -switch values...". It exits with 0 when the action succeeded, 1 when it failed
/// and 2 when the switches are not understood.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            return 2;
        }
        try
        {
            bool done;
            switch (args[1])
            {
                // -h <device> 0|1: HDR (advanced colour) off or on.
                case "-h" when args.Length == 4:
                    done = SetAdvancedColor(args[2], args[3] == "1");
                    break;
                // -i <device> <profile path>: install the ICC profile and make it the display's default.
                case "-i" when args.Length == 4:
                    done = WcsHelper.InstallIccProfile(args[3]) && WcsHelper.AssociateDisplay(Path.GetFileName(args[3]), args[2]);
                    break;
                // -u <device> <profile>: remove the profile from the display, then uninstall it.
                case "-u" when args.Length == 4:
                    done = WcsHelper.RemoveAssociateDisplay(args[3], args[2]) && WcsHelper.UnInstallIccProfile(args[3]);
                    break;
                // -w 0|1: Windows calibration management off or on.
                case "-w":
                    done = WcsHelper.SetWcsManagementEnabled(args[2] == "1");
                    break;
                // -r <product>: start the product's app again, elevated.
                case "-r" when Enum.TryParse(args[2], out ProductLine product):
                    Process.Start(new ProcessStartInfo(Path.Combine(AppInfoHelper.GetInstallPath(product), AppInfoHelper.GetAppName(product)))
                    {
                        UseShellExecute = true,
                        Verb = "runas",
                    });
                    done = true;
                    break;
                default:
                    return 2;
            }
            return done ? 0 : 1;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 1;
        }
    }

    #region Advanced colour

    private const uint DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME = 1;
    private const uint DISPLAYCONFIG_DEVICE_INFO_SET_ADVANCED_COLOR_STATE = 10;

    [StructLayout(LayoutKind.Sequential)]
    private struct DISPLAYCONFIG_SET_ADVANCED_COLOR_STATE
    {
        public WcsHelper.DISPLAYCONFIG_DEVICE_INFO_HEADER header;
        public uint enableAdvancedColor;
    }

    [DllImport("user32.dll")]
    private static extern int GetDisplayConfigBufferSizes(WcsHelper.QueryDisplayFlags flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

    [DllImport("user32.dll")]
    private static extern int QueryDisplayConfig(WcsHelper.QueryDisplayFlags flags, ref uint numPathArrayElements, [Out] WcsHelper.DISPLAYCONFIG_PATH_INFO[] pathInfoArray, ref uint numModeInfoArrayElements, [Out] WcsHelper.DISPLAYCONFIG_MODE_INFO[] modeInfoArray, IntPtr currentTopologyId);

    [DllImport("user32.dll")]
    private static extern int DisplayConfigGetDeviceInfo(ref WcsHelper.DISPLAYCONFIG_SOURCE_DEVICE_NAME requestPacket);

    [DllImport("user32.dll")]
    private static extern int DisplayConfigSetDeviceInfo(ref DISPLAYCONFIG_SET_ADVANCED_COLOR_STATE requestPacket);

    /// <summary>
    /// Finds the active path whose source is the GDI device, and switches advanced colour on its
    /// target.
    /// </summary>
    private static bool SetAdvancedColor(string deviceName, bool enable)
    {
        if (GetDisplayConfigBufferSizes(WcsHelper.QueryDisplayFlags.QDC_ONLY_ACTIVE_PATHS, out uint pathCount, out uint modeCount) != 0)
        {
            return false;
        }
        var paths = new WcsHelper.DISPLAYCONFIG_PATH_INFO[pathCount];
        var modes = new WcsHelper.DISPLAYCONFIG_MODE_INFO[modeCount];
        if (QueryDisplayConfig(WcsHelper.QueryDisplayFlags.QDC_ONLY_ACTIVE_PATHS, ref pathCount, paths, ref modeCount, modes, IntPtr.Zero) != 0)
        {
            return false;
        }
        for (int i = 0; i < pathCount; i++)
        {
            var sourceName = new WcsHelper.DISPLAYCONFIG_SOURCE_DEVICE_NAME();
            sourceName.header.type = DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME;
            sourceName.header.size = (uint)Marshal.SizeOf<WcsHelper.DISPLAYCONFIG_SOURCE_DEVICE_NAME>();
            sourceName.header.adapterId = paths[i].sourceInfo.adapterId;
            sourceName.header.id = paths[i].sourceInfo.id;
            if (DisplayConfigGetDeviceInfo(ref sourceName) != 0 || sourceName.viewGdiDeviceName != deviceName)
            {
                continue;
            }

            var packet = new DISPLAYCONFIG_SET_ADVANCED_COLOR_STATE();
            packet.header.type = DISPLAYCONFIG_DEVICE_INFO_SET_ADVANCED_COLOR_STATE;
            packet.header.size = (uint)Marshal.SizeOf<DISPLAYCONFIG_SET_ADVANCED_COLOR_STATE>();
            packet.header.adapterId = paths[i].targetInfo.adapterId;
            packet.header.id = paths[i].targetInfo.id;
            packet.enableAdvancedColor = enable ? 1u : 0u;
            return DisplayConfigSetDeviceInfo(ref packet) == 0;
        }
        return false;
    }

    #endregion
}
