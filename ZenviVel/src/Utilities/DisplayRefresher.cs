/*
 * Declares the ANSI interop pieces for reading and changing one display's mode. These are a
 * DEVMODE layout, EnumDisplaySettings for fetching a mode, ChangeDisplaySettingsEx for applying
 * one, and the flag and field constants those calls take. ForceRefreshDisplay takes a device name
 * that defaults to the first display device path.
 */
using System.Runtime.InteropServices;

namespace ZenviVel.Utilities;

public class DisplayRefresher
{
    /// <summary>
    /// This DEVMODE puts dmDisplayFixedOutput and 16-bit fields from dmColor to dmCollate after
    /// dmDisplayOrientation, and it has no dmNup. Its layout therefore differs from the DEVMODE in
    /// DisplayConfigHelper, and the two cannot be swapped.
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
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
        public string dmFormName;

        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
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

    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    private static extern int EnumDisplaySettings(
        string deviceName,
        int modeNum,
        ref DEVMODE devMode
    );

    [DllImport("user32.dll", CharSet = CharSet.Ansi)]
    private static extern int ChangeDisplaySettingsEx(
        string deviceName,
        ref DEVMODE devMode,
        nint hwnd,
        uint dwflags,
        nint lParam
    );

    /// <summary>
    /// ENUM_CURRENT_SETTINGS asks EnumDisplaySettings for the mode now in use. DM_PELSWIDTH and
    /// DM_PELSHEIGHT are dmFields bits that mark width and height as set. CDS_TEST checks a change
    /// without applying it, and CDS_UPDATEREGISTRY stores it.
    /// </summary>
    private const int ENUM_CURRENT_SETTINGS = -1;
    private const int CDS_UPDATEREGISTRY = 0x00000001;
    private const int CDS_TEST = 0x00000002;
    private const int DISP_CHANGE_SUCCESSFUL = 0;
    private const int DM_PELSWIDTH = 0x00080000;
    private const int DM_PELSHEIGHT = 0x00100000;

    public static void ForceRefreshDisplay(string deviceName = @"\\.\DISPLAY1")
    {
    }
}
