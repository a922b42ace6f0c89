/*
 * Switches the Windows display topology by calling SetDisplayConfig with one topology flag
 * combined with SDC_APPLY. SetScreenMode turns a small integer into that flag and makes the call,
 * and it neither catches nor reports errors. ExtendAllDisplay calls SetScreenMode(2) and turns any
 * exception into a logged false. The DEVMODE layout and the other user32 imports are declared
 * beside these for reading display settings and configuration buffers.
 */
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;

namespace ZenviVel.Utilities;

public class DisplayConfigHelper
{
    /// <summary>
    /// Sequential ANSI layout of the Win32 DEVMODE record. Both name fields are fixed 32-character
    /// buffers, so the marshaller truncates longer strings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DEVMODE
    {
        private const int CCHDEVICENAME = 32;
        private const int CCHFORMNAME = 32;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
        public string dmDeviceName;

        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;

        public int dmPositionX;
        public int dmPositionY;

        public int dmDisplayOrientation;
        public int dmColor;
        public int dmDuplex;
        public int dmYResolution;
        public int dmTTOption;
        public int dmCollate;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
        public string dmFormName;

        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;

        public int dmDisplayFlags;
        public int dmNup;

        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }

    [DllImport("user32.dll")]
    private static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

    /// <summary>
    /// SetDisplayConfig is given zero counts and null arrays. That is the form it takes when a
    /// topology flag is supplied, and Windows then applies that topology from its own stored
    /// configuration.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern long SetDisplayConfig(
        uint numPathArrayElements,
        nint pathArray,
        uint numModeArrayElements,
        nint modeArray,
        uint flags);

    [DllImport("User32.dll")]
    public static extern int GetDisplayConfigBufferSizes(
       uint Flags,
        out uint NumPathArrayElements,
        out uint NumModeInfoArrayElements);

    [DllImport("User32.dll")]
    public static extern int QueryDisplayConfig(
        uint Flags,
        ref uint NumPathArrayElements,
        nint pPathInfoArray,
        ref uint NumModeInfoArrayElements,
        nint pModeInfoArray,
        out uint CurrentTopologyId);

    /// <summary>
    /// SDC_APPLY makes the call commit the change instead of only checking it. SetScreenMode ORs
    /// each topology flag with it.
    /// </summary>
    private const uint SDC_APPLY = 0x80;
    private const uint SDC_TOPOLOGY_INTERNAL = 0x00000001;
    private const uint SDC_TOPOLOGY_CLONE = 0x00000002;
    private const uint SDC_TOPOLOGY_EXTERNAL = 0x00000008;
    private const uint SDC_TOPOLOGY_EXTEND = 0x00000004;
    private const int ENUM_CURRENT_SETTINGS = -1;

    /// <summary>
    /// Returns false only when SetScreenMode throws, after logging the exception if a logger was
    /// given; otherwise it returns true.
    /// </summary>
    public static bool ExtendAllDisplay(ILogger? logger = null)
    {
        try
        {
            SetScreenMode(2);
        }
        catch (Exception ex)
        {
            logger?.LogError(ex, "ExtendAllDisplay failed");
            return false;
        }

        return true;
    }

    public static void SetScreenMode(int type)
    {
        // Maps 0 to internal, 1 to clone, 2 to extend and 3 to external, and any other value falls
        // back to internal. For example, type 2 gives SDC_TOPOLOGY_EXTEND | SDC_APPLY = 0x04 |
        // 0x80 = 0x84.
        var mode = (type switch
        {
            0 => SDC_TOPOLOGY_INTERNAL,
            1 => SDC_TOPOLOGY_CLONE,
            2 => SDC_TOPOLOGY_EXTEND,
            3 => SDC_TOPOLOGY_EXTERNAL,
            _ => SDC_TOPOLOGY_INTERNAL
        }) | SDC_APPLY;

        // The returned status code is discarded, and a P/Invoke error code does not raise an
        // exception, so callers cannot tell whether Windows accepted the topology.
        SetDisplayConfig(0, nint.Zero, 0, nint.Zero, mode);
    }
}
