using System.Runtime.InteropServices;
using PelneZaContracts.DataType;

namespace ZenviVel.Utilities
{
    /// <summary>
    /// Wraps the Windows display configuration API. Both public methods look a monitor up by its
    /// device path among the active paths and return null on any API failure or when no path
    /// matches.
    /// </summary>
    internal static class AdvanceColorInfoHelper
    {
        #region Advance color info and SDR content HDR nits APIs

        /// <summary>
        /// Describes the possible values that can be set in the 2nd parameter of the SetQueryDisplayConfig function.
        /// </summary>
        private enum QDC : int
        {
            /// <summary>
            /// Flag values passed to GetDisplayConfigBufferSizes and QueryDisplayConfig. Only
            /// QDC_ONLY_ACTIVE_PATHS is used here, so inactive monitors are never found.
            /// </summary>
            QDC_ALL_PATHS = 0x00000001,
            QDC_ONLY_ACTIVE_PATHS = 0x00000002,
            QDC_DATABASE_CURRENT = 0x00000004,
            QDC_VIRTUAL_MODE_AWARE = 0x00000010,
            QDC_INCLUDE_HMD = 0x00000020
        }

        /// <summary>
        /// Contains the X and Y co-ordinates of the origin of the desktop in a given path.
        /// </summary>
        /// <remarks>
        /// This element is an x, y offset from the upper left corner of the virtual screen to the upper left corner of the source for this path. 
        /// An offset of (0, 0) defines the position of the primary source.
        /// </remarks>
        [StructLayout(LayoutKind.Sequential)]
        private struct POINTL
        {
            public Int32 x;
            public Int32 y;
        }

        private enum DISPLAYCONFIG_PATH : int
        {
            DISPLAYCONFIG_PATH_ACTIVE = 0x00000001,                    // Path is active (When a monitor is off, the corresponding path is not active)
            DISPLAYCONFIG_PATH_PREFERRED_UNSCALED = 0x00000004,        // Path content type - preferred unscaled. (e.g. CCD says the desktop display mode is 640x480 because when the monitor is in 640x480 mode there is no scaling)
            DISPLAYCONFIG_PATH_SUPPORT_VIRTUAL_MODE = 0x00000008       // Support virtual mode.
        }

        private enum DISPLAYCONFIG_ROTATION : int
        {
            DISPLAYCONFIG_ROTATION_IDENTITY = 1,
            DISPLAYCONFIG_ROTATION_ROTATE90 = 2,
            DISPLAYCONFIG_ROTATION_ROTATE180 = 3
        }

        private enum DISPLAYCONFIG_SCALING : int
        {
            DISPLAYCONFIG_SCALING_IDENTITY = 1,
            DISPLAYCONFIG_SCALING_CENTERED = 2,
            DISPLAYCONFIG_SCALING_STRETCHED = 3,
            DISPLAYCONFIG_SCALING_ASPECTRATIOCENTEREDMAX = 4,
            DISPLAYCONFIG_SCALING_CUSTOM = 5,
            DISPLAYCONFIG_SCALING_PREFERRED = 128
        }

        private enum DISPLAYCONFIG_TOPOLOGY_ID : int
        {
            DISPLAYCONFIG_TOPOLOGY_INTERNAL = 0x00000001,
            DISPLAYCONFIG_TOPOLOGY_CLONE = 0x00000002,
            DISPLAYCONFIG_TOPOLOGY_EXTEND = 0x00000004,
            DISPLAYCONFIG_TOPOLOGY_EXTERNAL = 0x00000008
        }

        /// <summary>
        /// Represents a locally unique identifier (LUID).
        /// </summary>
        /// <remarks>
        /// Define LUID locally to avoid redundant dependencies introduced by Windows.h or other headers.
        /// An LUID is 64-bit value guaranteed to be unique only on the system on which it was generated. The uniqueness of a locally unique identifier (LUID) is guaranteed only until the system is restarted.
        /// </remarks>
        [StructLayout(LayoutKind.Sequential)]
        private struct LUID
        {
            public UInt32 LowPart;
            public Int32 HighPart;
            /// <summary>
            /// Combines the two halves into one signed 64-bit value: HighPart 1 and LowPart 5 give
            /// 0x1_00000005, which is 4294967301. LowPart is unsigned, so it is widened without
            /// sign extension.
            /// </summary>
            public Int64 Value => ((long)this.HighPart << 0x20) | this.LowPart;
            public override string ToString() => this.Value.ToString();
        }

        private enum DISPLAYCONFIG_SOURCE_FLAGS : int
        {
            // This path is in use already.
            DISPLAYCONFIG_SOURCE_IN_USE = 0x00000001
        }

        private enum DISPLAYCONFIG_TARGET_FLAGS : int
        {
            // This target is in use already.
            DISPLAYCONFIG_TARGET_IN_USE = 0x00000001,

            // The display is forcibly made active, or the display is forcibly made available by SetDisplayConfig(SDC_FORCE_MODE_ENUMERATION)
            DISPLAYCONFIG_TARGET_FORCIBLE = 0x00000002,

            // The display is forcibly made available by IOCTL_VIDEO_SET_CURRENT_MODE.
            DISPLAYCONFIG_TARGET_FORCED_AVAILABILITY_BOOT = 0x00000004,

            // The display is forcibly made available by user's choice during a path operation (via WM_DISPLAYCHANGE / VidPnMgrPathAvailabilityChangeNotification).
            DISPLAYCONFIG_TARGET_FORCED_AVAILABILITY_PATH = 0x00000008,

            // The display is forcibly made available by user's choice during a system wide mode operation (setting the same topology for all display devices : (WM_DISPLAYCHANGE / VidPnMgrSystemWideTopologyChangeNotification).
            DISPLAYCONFIG_TARGET_FORCED_AVAILABILITY_SYSTEM = 0x00000010,

            // The display is an HMD
            DISPLAYCONFIG_TARGET_IS_HMD = 0x00000020
        }

        private enum DISPLAYCONFIG_MODE_INFO_TYPE : int
        {
            DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE = 1,   // Identify the source mode.
            DISPLAYCONFIG_MODE_INFO_TYPE_TARGET = 2,   // Identify the target mode.
            DISPLAYCONFIG_MODE_INFO_TYPE_DESKTOP_IMAGE = 3     // Identify the desktop image mode.
        }

        /// <summary>
        /// This structure defines a desktop image that fits into the working dimensions.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public Int32 left;
            public Int32 top;
            public Int32 right;
            public Int32 bottom;
        }

        /// <summary>
        /// Receives pan and scan information for a display mode.
        /// </summary>
        /// <remarks>
        /// This structure defines a desktop image that fits into the working dimensions. The DISPLAYCONFIG_DESKTOP_IMAGE_INFO structure can contain up to 64 monitors.
        /// </remarks>
        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_DESKTOP_IMAGE_INFO
        {
            // The size, in pixel, of the monitor rectangle.
            public POINTL PathSourceSize;

            // The visible portion, in pixel, of the rectangle.
            public RECT DesktopImageRegion;

            // The clipping rectangle, in pixel, that is mapped to the display.
            public RECT DesktopImageClip;
        }

        /// <summary>
        /// defines pixel scan-out order
        /// </summary>
        private enum DISPLAYCONFIG_SCANLINE_ORDERING : int
        {
            /// <summary>The scan-out order has not been specified</summary>
            DISPLAYCONFIG_SCANLINE_ORDERING_UNSPECIFIED = 0,
            /// <summary>The image is scanned out from top to bottom in one pass.</summary>
            DISPLAYCONFIG_SCANLINE_ORDERING_PROGRESSIVE = 1,
            /// <summary>The image is scanned out from top to bottom in two passes, one for the odd-numbered lines followed by one for the even-numbered lines.</summary>
            DISPLAYCONFIG_SCANLINE_ORDERING_INTERLACED = 2,
            /// <summary>The image is scanned out from top to bottom in two passes, where the first pass forms the upper field (which contains the first, third, fifth, and so on, lines 
            /// of the screen), and the second pass forms the lower field (which contains the second, fourth, sixth, and so on, lines of the screen).</summary>
            DISPLAYCONFIG_SCANLINE_ORDERING_INTERLACED_UPPERFIELDFIRST = DISPLAYCONFIG_SCANLINE_ORDERING_INTERLACED,
            /// <summary>The image is scanned out from top to bottom in two passes, where the first pass forms the lower field (which contains the second, fourth, sixth, and so on, lines 
            /// of the screen), and the second pass forms the upper field (which contains the first, third, fifth, and so on, lines of the screen).</summary>
            DISPLAYCONFIG_SCANLINE_ORDERING_INTERLACED_LOWERFIELDFIRST,
        };

        /// <summary>
        /// Contains display mode information. 
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_MODE_INFO
        {
            /// <summary>
            /// The field order and sizes must match the native layout exactly, because the arrays
            /// are filled in place by QueryDisplayConfig.
            /// </summary>
            public DISPLAYCONFIG_MODE_INFO_TYPE infoType;
            public UInt32 id;
            public LUID adapterId;

            public DISPLAYCONFIG_MODE_INFO_union info;
        }

        /// <summary>
        /// Nested structure.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct DISPLAYCONFIG_MODE_INFO_union
        {
            // (.NET doesn't allow to specify the exact size of array field to marshal, use union instead)
            //
            // In .NET, when you marshal arrays from managed to unmanaged code or vice versa, you need to use the MarshalAsAttribute class 
            // and specify the UnmanagedType.ByValArray enumeration member in the attribute's constructor. You also need to use the 
            // MarshalAsAttribute.SizeConst field to indicate the number of elements in the array. For a more complete discussion, see the 
            // MarshalAs Attribute section Remarks.
            // 
            // Unfortunately the current version of MarshalAsAttribute has a bug which causes the exception to be thrown if the array has only
            // one member (See 'http://connect.microsoft.com/VisualStudio/feedback/details/269216 for more information).
            // Therefore, we cannot simply replace 'DISPLAYCONFIG_MODE_INFO_union' by an array of DISPLAYCONFIG_TARGET_MODE or DISPLAYCONFIG_SOURCE_MODE.
            [FieldOffset(0x00)]
            public DISPLAYCONFIG_TARGET_MODE targetMode;

            /// <summary>
            /// All three views share offset 0, so the struct is as large as its largest member.
            /// Only the view named by infoType holds meaningful data.
            /// </summary>
            [FieldOffset(0x00)]
            public DISPLAYCONFIG_SOURCE_MODE sourceMode;

            [FieldOffset(0x00)]
            public DISPLAYCONFIG_DESKTOP_IMAGE_INFO desktopImageInfo;
        }

        /// <summary>
        /// Identifies information about a path.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_PATH_INFO
        {
            /// <summary>
            /// The declaration order of these members must match the native struct, because the
            /// path array is marshalled by position.
            /// </summary>
            public DISPLAYCONFIG_PATH_SOURCE_INFO sourceInfo;
            public DISPLAYCONFIG_PATH_TARGET_INFO targetInfo;
            public DISPLAYCONFIG_PATH flags;
        }

        /// <summary>
        /// Identifies information about a source in a path.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_PATH_SOURCE_INFO
        {
            public LUID adapterId;
            public UInt32 id;
            public UInt32 modeInfoIdx;
            public DISPLAYCONFIG_SOURCE_FLAGS statusFlags;
        }

        /// <summary>
        /// Identifies information about a target in a path.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_PATH_TARGET_INFO
        {
            public LUID adapterId;
            public UInt32 id;
            public UInt32 modeInfoIdx;
            public DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY outputTechnology;
            public DISPLAYCONFIG_ROTATION rotation;
            public DISPLAYCONFIG_SCALING scaling;
            public DISPLAYCONFIG_RATIONAL refreshRate;
            public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
            /// <summary>
            /// A plain bool marshals as a 4-byte Win32 BOOL by default, which keeps the following
            /// field at the right offset.
            /// </summary>
            public bool targetAvailable;
            public DISPLAYCONFIG_TARGET_FLAGS statusFlags;
        }

        /// <summary>
        /// Defines the pixel format for an <see cref="DISPLAYCONFIG_SOURCE_MODE"/> structure.
        /// </summary>
        private enum DISPLAYCONFIG_PIXELFORMAT : int
        {
            DISPLAYCONFIG_PIXELFORMAT_8BPP = 1,
            DISPLAYCONFIG_PIXELFORMAT_16BPP = 2,
            DISPLAYCONFIG_PIXELFORMAT_24BPP = 3,
            DISPLAYCONFIG_PIXELFORMAT_32BPP = 4,
            DISPLAYCONFIG_PIXELFORMAT_NONGDI = 5,
        }

        /// <summary>
        /// Describes the information about the source, including the width, height, pixel format, and position of the source.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_SOURCE_MODE
        {
            public uint width;
            public uint height;
            public DISPLAYCONFIG_PIXELFORMAT pixelFormat;
            public POINTL position;
        }

        /// <summary>
        /// Defines the refresh rate of a display mode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_RATIONAL
        {
            // Rational refresh rate expressed as Numerator/Denominator. (e.g. Numerator = 60,000, Denominator = 1,001 for 59.94Hz HDMI)
            public uint Numerator;
            public uint Denominator;
            public override string ToString() => this.Numerator.ToString() + " / " + this.Denominator.ToString();
        }

        /// <summary>
        /// Describes the connection of the physical connector.  
        /// Source: wingdi.h DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY (https://msdn.microsoft.com/en-us/library/windows/desktop/dn313010.aspx)
        /// </summary>
        private enum DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY : int
        {
            /// <summary>
            /// These values are written as unchecked casts because the native constants lie outside
            /// the positive int range.
            /// </summary>
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_OTHER = unchecked((int)0xffffffffU),
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_HD15 = 0,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_SVIDEO = 1,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_COMPOSITE_VIDEO = 2,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_COMPONENT_VIDEO = 3,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DVI = 4,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_HDMI = 5,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_LVDS = 6,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_D_JPN = 8,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_SDI = 9,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EXTERNAL = 10,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_DISPLAYPORT_EMBEDDED = 11,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_UDI_EXTERNAL = 12,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_UDI_EMBEDDED = 13,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_SDTVDONGLE = 14,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_MIRACAST = 15,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INDIRECT_WIRED = 16,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INDIRECT_VIRTUAL = 17,
            DISPLAYCONFIG_OUTPUT_TECHNOLOGY_INTERNAL = unchecked((int)0x80000000U),
        }

        //These are flags for potential future expansion of the struct. Do not use them now.
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAYCONFIG_TARGET_DEVICE_NAME_FLAGS
        {
            public UInt32 value;
        }

        //
        // For char fields, note that the W variant of DISPLAYCONFIG APIs must be used.
        // (e.g. use DISPLAYCONFIG_TARGET_DEVICE_NAME instead of DISPLAYCONFIG_TARGET_DEVICE_NAMEA)
        //

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAYCONFIG_TARGET_DEVICE_NAME
        {
            /// <summary>
            /// The header must come first, because DisplayConfigGetDeviceInfo reads the type and
            /// size from the start of the packet.
            /// </summary>
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            public DISPLAYCONFIG_TARGET_DEVICE_NAME_FLAGS flags;
            public DISPLAYCONFIG_VIDEO_OUTPUT_TECHNOLOGY outputTechnology;
            public UInt16 edidManufactureId;
            public UInt16 edidProductCodeId;
            public UInt32 connectorInstance;

            // maximum string length is 64
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string monitorFriendlyDeviceName;

            // maximum string length is 128
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string monitorDevicePat;
        }

        /// <summary>
        /// Describes the signal information, including pixel rate and active size, for a target.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_TARGET_MODE
        {
            public DISPLAYCONFIG_VIDEO_SIGNAL_INFO targetVideoSignalInfo;
        }

        /// <summary>
        /// Describes the signal information, including pixel rate and active size, for a target.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_2DREGION
        {

            /// <summary>
            /// For progressive mode video, this field contains the number of lines in the frame. 
            /// For interlaced scan video, this field contains the number of lines in the field, so the value is half the lines in the frame. For example, 1920 x 1080 30Hz interlaced scan video has cy = 540.
            /// </summary>
            public UInt32 cx;

            /// <summary>
            /// For progressive mode video, this field contains the number of active pixels on each line of the frame. For interlaced mode video, this field contains the number of active pixels on each line of both fields; the number is same for each line of a frame; that is, the left and right edge of a video must align/line up with each other between the 2 fields.
            /// </summary>
            public UInt32 cy;
        }

        /// <summary>
        /// Describes the signal information, including pixel rate and active size, for a target.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_VIDEO_SIGNAL_INFO
        {
            /// <summary>
            /// The video signal's pixel rate, in units of hertz (Hz). This value must be unique for each different mode supported by the monitor or the adapter.
            /// </summary>
            public UInt64 pixelRate;

            /// <summary>
            /// The rational horizontal sync frequency in units of hertz (Hz).
            /// </summary>
            public DISPLAYCONFIG_RATIONAL hSyncFreq;

            /// <summary>
            /// The rational vertical refresh frequency in units of hertz (Hz).
            /// </summary>
            public DISPLAYCONFIG_RATIONAL vSyncFreq;

            /// <summary>
            /// The active signal size in pixels, i.e. without borders. For example, <see cref="DISPLAYCONFIG_2DREGION.cx"/> is 1280 and <see cref="DISPLAYCONFIG_2DREGION.cy"/> is 1024 for a monitor with a 1280 x 1024 desktop.
            /// </summary>
            public DISPLAYCONFIG_2DREGION activeSize;

            /// <summary>
            /// Total signal size is the visible portion plus the blanking parts according to VESA Display Monitor Timing (DMT) standard, Version 1, Revision 0, section 1.2 
            /// (http://www.vesa.org/public/VESA_Standards/VESA_DMT_V1R0.pdf), or Generalized Timing Formula (GTF) Standard, Version 1.1, September 2, 1996, sections 3.4 and 3.5 
            /// (http://www.vesa.org/News/pdf_files/GTF_1.1.pdf), or Coordinated Video Timing (CVT) Standard, Version 1.2, February 14, 2013, section 3.3 (http://www.vesa.org/wp-content/uploads/2013/04/VESA_CVT_1.2.pdf). 
            /// For the CVT standard there may be an option that we need to enumerate the total using Reduced-Blanking_v2.
            /// </summary>
            public DISPLAYCONFIG_2DREGION totalSize;

            /// <summary>
            /// Video timing standard used to create the video signal. This member contains a value from the VIDEO_SIGNAL_STANDARD enumeration.
            /// </summary>
            public UInt32 videoStandard;

            /// <summary>
            /// The <see cref="DISPLAYCONFIG_SCANLINE_ORDERING"/> flag that is associated with the target video signal.
            /// </summary>
            public DISPLAYCONFIG_SCANLINE_ORDERING scanLineOrdering;
        }

        /// <summary>
        /// Specifies the header for <see cref="DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO"/>, <see cref="DISPLAYCONFIG_SET_ADVANCED_COLOR_INFO"/>,
        /// <see cref="DISPLAYCONFIG_TARGET_DEVICE_NAME"/> and <see cref="DISPLAYCONFIG_SOURCE_DEVICE_NAME"/> structures.
        /// </summary>
        private struct DISPLAYCONFIG_DEVICE_INFO_HEADER
        {

            /// <summary>
            /// The type of the structure.
            /// For <see cref="DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO"/> structure, this member must be DISPLAYCONFIG_DEVICE_INFO_GET_ADVANCED_COLOR_INFO.
            /// For <see cref="DISPLAYCONFIG_SET_ADVANCED_COLOR_INFO"/> structure, this member must be DISPLAYCONFIG_DEVICE_INFO_SET_ADVANCED_COLOR_STATE.
            /// </summary>
            public DISPLAYCONFIG_DEVICE_INFO_TYPE type;

            /// <summary>
            /// The size, in bytes, of the packet used with DisplayConfigGetDeviceInfo or DisplayConfigSetDeviceInfo function. The size must be computed with pointer-size math (for example, sizeof(type) + 4 + 4 + 4).
            /// For <see cref="DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO"/> structure, this member must be SIZEOF(DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO).
            /// For <see cref="DISPLAYCONFIG_SET_ADVANCED_COLOR_INFO"/> structure, this member must be SIZEOF(DISPLAYCONFIG_SET_ADVANCED_COLOR_INFO).
            /// </summary>
            public Int32 size;

            /// <summary>
            /// The ID of the adapter that the device is attached to.
            /// </summary>
            public LUID adapterId;

            /// <summary>
            /// The ID of the source device or the ID of the target.
            /// For <see cref="DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO"/> or <see cref="DISPLAYCONFIG_SET_ADVANCED_COLOR_INFO"/> structure, this member must be target's ID.
            /// </summary>
            public UInt32 id;
        }

        /// <summary>
        /// The DisplayConfigGetDeviceInfo function retrieves advanced color information and status of a target associated with a source.
        /// </summary>
        private struct DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO
        {
            /// <summary>
            /// The <see cref="DISPLAYCONFIG_DEVICE_INFO_HEADER"/> structure.
            /// </summary>
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;

            /// <summary>
            /// The value of flags.
            /// </summary>
            public uint value;

            /// <summary>
            /// The <see cref="DISPLAYCONFIG_COLOR_ENCODING"/>.
            /// </summary>
            /// <returns>
            /// The <see cref="DISPLAYCONFIG_COLOR_ENCODING"/> member type.
            /// Enumeration constants identifying the color format. The possible values of the enumeration type are defined in wingdi.h and shown in the following table.
            /// </returns>
            /// <seealso cref="DISPLAYCONFIG_COLOR_ENCODING"/>
            public DISPLAYCONFIG_COLOR_ENCODING colorEncoding;

            /// <summary>
            /// Component bits per color channel. Eg. 8, 10 etc.
            /// </summary>
            /// <returns>
            /// If this member is not zero, it shows bits per color channel. 
            /// For HDR10 use case, it will return 10 while 8 bit per color channel is set.
            /// </returns>
            public Int32 bitsPerColorChannel;

            /// <summary>
            /// Gets the <see cref="advancedColorSupported"/>.
            /// </summary>
            /// <returns>
            /// If this bit is 1, this monitor is wide color pipeline supported.
            /// </returns>
            /// <seealso cref="bitsPerColorChannel"/>
            public bool advancedColorSupported => (this.value & 0x1) == 0x1;

            /// <summary>
            /// Gets the <see cref="advancedColorEnabled"/>.
            /// </summary>
            /// <returns>
            /// If this bit is 1, this monitor is in wide color pipeline enabled.
            /// </returns>
            /// <seealso cref="advancedColorSupported"/>
            public bool advancedColorEnabled => (this.value & 0x2) == 0x2;

            /// <summary>
            /// Gets the <see cref="wideColorEnforced"/>.
            /// </summary>
            /// <returns>
            /// If this bit is 1, wide color is enforced on this monitor.
            /// </returns>
            public bool wideColorEnforced => (this.value & 0x4) == 0x4;

            /// <summary>
            /// Gets the <see cref="advancedColorForceDisabled"/>.
            /// </summary>
            /// <returns>
            /// Check if advanced color disabled or forced disabled due to system thermal event.
            /// </returns>
            public bool advancedColorForceDisabled => (this.value & 0x8) == 0x8;

        }

        private struct DISPLAYCONFIG_SET_ADVANCED_COLOR_INFO
        {
            /// <summary>
            /// The <see cref="DISPLAYCONFIG_DEVICE_INFO_HEADER"/> structure.
            /// </summary>
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;

            /// <summary>
            /// The value of flags.
            /// </summary>
            public uint value;

            /// <summary>
            /// Gets or sets the <see cref="enableAdvancedColor"/>.
            /// </summary>
            /// <returns>
            /// Check if the advanced color is enable or not.
            /// </returns>
            /// <remarks>
            /// Determines if enable/disable ACM.
            /// </remarks>
            public bool enableAdvancedColor
            {
                // Only bit 0 carries the enable request. The setter changes that bit alone and
                // keeps any other bits in value.
                get => (this.value & 0x1) == 0x1;
                set
                {
                    if (value)
                    {
                        this.value |= 0x1;

                    }
                    else
                    {
                        // The mask is written as an unsigned constant so it matches the uint
                        // field. ~0x1U clears only bit 0.
                        this.value &= ~0x1U;
                    }
                }
            }
        }

        private enum DISPLAYCONFIG_DEVICE_INFO_TYPE : int
        {
            DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME = 1,                  // Device ID is Source ID, gets data namely source name.
            DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME = 2,                  // Device ID is Target ID, gets data namely monitor device path.
            DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_PREFERRED_MODE = 3,        // Device ID is Target ID, gets preferred monitor info.
            DISPLAYCONFIG_DEVICE_INFO_GET_ADAPTER_NAME = 4,                 // Device ID is Source ID, gets data namely adapter path such as \\?\pci#ven_1002&dev_67df&subsys_22761002&rev_e7#4&1641c26d&0&0008#{1ca05180-a699-450a-9a0c-de4fbe3ddd89}.
            DISPLAYCONFIG_DEVICE_INFO_SET_TARGET_PERSISTENCE = 5,           // Sets the level of persistence of the monitor settings.
            DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_BASE_TYPE = 6,             // Device ID is Target ID, gets base type of the device.
            DISPLAYCONFIG_DEVICE_INFO_GET_SUPPORT_VIRTUAL_RESOLUTION = 7,   // Device ID is Target ID, gets whether virtual mode is supported.
            DISPLAYCONFIG_DEVICE_INFO_SET_SUPPORT_VIRTUAL_RESOLUTION = 8,   // Device ID is Target ID, sets whether virtual mode is supported.
            DISPLAYCONFIG_DEVICE_INFO_GET_ADVANCED_COLOR_INFO = 9,          // Device ID is Target ID, gets advanced color support information.
            DISPLAYCONFIG_DEVICE_INFO_SET_ADVANCED_COLOR_STATE = 10,        // Device ID is Target ID, sets the ACM state.
            DISPLAYCONFIG_DEVICE_INFO_GET_SDR_WHITE_LEVEL = 11              // Device ID is Target ID, gets nits value for on screen display brightness.
        }

        /// <summary>
        /// Describes the color encoding for an advanced color target. 
        /// Source: wingdi.h DISPLAYCONFIG_COLOR_ENCODING (https://msdn.microsoft.com/en-us/library/windows/desktop/dn313007.aspx)
        /// </summary>
        /// <remarks>
        /// For non-advanced color targets, the color encoding is always DISPLAYCONFIG_COLOR_ENCODING_RGB.
        /// Because Intensity is not supported for video output, we recommend treating DISPLAYCONFIG_COLOR_ENCODING_INTENSITY 
        /// the same as DISPLAYCONFIG_COLOR_ENCODING_RGB.
        /// </remarks>
        private enum DISPLAYCONFIG_COLOR_ENCODING
        {
            DISPLAYCONFIG_COLOR_ENCODING_RGB = 0,
            DISPLAYCONFIG_COLOR_ENCODING_YCBCR444 = 1,
            DISPLAYCONFIG_COLOR_ENCODING_YCBCR422 = 2,
            DISPLAYCONFIG_COLOR_ENCODING_YCBCR420 = 3,
            DISPLAYCONFIG_COLOR_ENCODING_INTENSITY = 4,
        }


        /// <summary>
        /// Each call returns a Win32 error code, where zero means success. The callers treat any
        /// other value as failure.
        /// </summary>
        [DllImport("user32")]
        private static extern int GetDisplayConfigBufferSizes(QDC flags, out Int32 numPathArrayElements, out Int32 numModeInfoArrayElements);

        [DllImport("user32")]
        private static extern Int32 QueryDisplayConfig(QDC flags, ref Int32 numPathArrayElements, [In, Out] DISPLAYCONFIG_PATH_INFO[] pathArray,
            ref Int32 numModeInfoArrayElements, [In, Out] DISPLAYCONFIG_MODE_INFO[] modeInfoArray, out DISPLAYCONFIG_TOPOLOGY_ID currentTopologyId);

        /// <summary>
        /// This overload passes IntPtr.Zero for the topology id, as the native API requires when
        /// the flags are QDC_ONLY_ACTIVE_PATHS.
        /// </summary>
        [DllImport("user32")]
        private static extern Int32 QueryDisplayConfig(QDC flags, ref Int32 numPathArrayElements, [In, Out] DISPLAYCONFIG_PATH_INFO[] pathArray,
            ref Int32 numModeInfoArrayElements, [In, Out] DISPLAYCONFIG_MODE_INFO[] modeInfoArray, IntPtr currentTopologyId);

        /// <summary>
        /// The overloads differ only in the packet type. Each packet's header type and size must
        /// describe that struct, or the call fails.
        /// </summary>
        [DllImport("user32")]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO requestPacket);

        [DllImport("user32")]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_SOURCE_DEVICE_NAME requestPacket);

        [DllImport("user32")]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_TARGET_DEVICE_NAME requestPacket);

        /// <summary>
        /// Source: wingdi.h DISPLAYCONFIG_SOURCE_DEVICE_NAME (https://msdn.microsoft.com/en-us/library/windows/desktop/dn280514.aspx)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAYCONFIG_SOURCE_DEVICE_NAME
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            /// A null-terminated string that contains the GDI device name for the source.
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string viewGdiDeviceName; // CCHDEVICENAME (32)
        }

        /// <summary>
        /// Declared for applying the advanced color state. SetHDRStatus does not call it; it only
        /// builds a request object.
        /// </summary>
        [DllImport("user32")]
        private static extern int DisplayConfigSetDeviceInfo(ref DISPLAYCONFIG_SET_ADVANCED_COLOR_INFO requestPacket);

        #endregion

        /// <summary>
        /// Finds the active display path matching the device name and builds an advanced color request to enable/disable it.
        /// </summary>
        public static AdvancedColorRequest SetHDRStatus(string deviceName, bool enable)
        {
            // Buffer sizes for the query
            int errorCode = GetDisplayConfigBufferSizes(QDC.QDC_ONLY_ACTIVE_PATHS, out var numPathArrayElements, out var numModeInfoArrayElements);
            // The sizes are only upper bounds. QueryDisplayConfig may lower them, and it can fail
            // if the display set changes between the two calls.
            if (errorCode != 0) return null;

            // Allocate query data structure
            DISPLAYCONFIG_PATH_INFO[] pathArray = new DISPLAYCONFIG_PATH_INFO[numPathArrayElements];
            DISPLAYCONFIG_MODE_INFO[] modeInfoArray = new DISPLAYCONFIG_MODE_INFO[numModeInfoArrayElements];

            // Get all active paths and their modes
            errorCode = QueryDisplayConfig(QDC.QDC_ONLY_ACTIVE_PATHS, ref numPathArrayElements, pathArray, ref numModeInfoArrayElements, modeInfoArray, IntPtr.Zero);
            // After this call the two counts may be smaller than the array lengths. The loop below
            // still walks the whole pathArray, including any entries that were not filled.
            if (errorCode != 0) return null;

            // Iterate All Connected Active Desktop Target paths
            foreach (DISPLAYCONFIG_PATH_INFO path in pathArray)
            {
                // The header size has to be the marshalled size of the whole packet, not just the
                // header, for the target-name request to be accepted.
                DISPLAYCONFIG_TARGET_DEVICE_NAME targetName = new()
                {
                    header = new()
                    {
                        type = DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME,
                        size = Marshal.SizeOf<DISPLAYCONFIG_TARGET_DEVICE_NAME>(),
                        adapterId = path.targetInfo.adapterId,
                        id = path.targetInfo.id
                    }
                };
                errorCode = DisplayConfigGetDeviceInfo(ref targetName);
                // A failed name lookup on any path abandons the whole search, even if a later path
                // would have matched.
                if (errorCode != 0) return null;

                // This is a case-sensitive ordinal comparison against the device path. A null
                // deviceName never matches, so the method returns null. The first matching path
                // wins.
                if (!targetName.monitorDevicePat.Equals(deviceName))
                {
                    continue;
                }

                // The adapter id is split into its two halves so the request can be sent on
                // without the private LUID type.
                var result = new AdvancedColorRequest();
                result.AdapterIdLowPart = path.targetInfo.adapterId.LowPart;
                result.AdapterIdHighPart = path.targetInfo.adapterId.HighPart;
                result.TargetId = path.targetInfo.id;
                result.EnableAdvancedColor = enable;
                return result;
            }
            return null;
        }

        /// <summary>
        /// Uses DisplayConfigGetDeviceInfo to get advanced color enabled status.
        /// </summary>
        public static bool? GetHDRStatus(string deviceName)
        {
            // Buffer sizes for the query
            int errorCode = GetDisplayConfigBufferSizes(QDC.QDC_ONLY_ACTIVE_PATHS, out var numPathArrayElements, out var numModeInfoArrayElements);
            // This method follows the same lookup steps as SetHDRStatus, and its null return means
            // the same thing: a query failure or no matching display.
            if (errorCode != 0) return null;

            // Allocate query data structure
            DISPLAYCONFIG_PATH_INFO[] pathArray = new DISPLAYCONFIG_PATH_INFO[numPathArrayElements];
            DISPLAYCONFIG_MODE_INFO[] modeInfoArray = new DISPLAYCONFIG_MODE_INFO[numModeInfoArrayElements];

            // Get all active paths and their modes
            errorCode = QueryDisplayConfig(QDC.QDC_ONLY_ACTIVE_PATHS, ref numPathArrayElements, pathArray, ref numModeInfoArrayElements, modeInfoArray, IntPtr.Zero);
            if (errorCode != 0) return null;

            // Iterate All Connected Active Desktop Target paths
            foreach (DISPLAYCONFIG_PATH_INFO path in pathArray)
            {
                DISPLAYCONFIG_TARGET_DEVICE_NAME targetName = new()
                {
                    header = new()
                    {
                        type = DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME,
                        size = Marshal.SizeOf<DISPLAYCONFIG_TARGET_DEVICE_NAME>(),
                        adapterId = path.targetInfo.adapterId,
                        id = path.targetInfo.id
                    }
                };
                errorCode = DisplayConfigGetDeviceInfo(ref targetName);
                if (errorCode != 0) return null;

                if (!targetName.monitorDevicePat.Equals(deviceName))
                {
                    continue;
                }

                // The advanced color query uses the matched path's adapter and target id, and the
                // size of its own packet.
                var colorInfo = new DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO
                {
                    header = new DISPLAYCONFIG_DEVICE_INFO_HEADER
                    {
                        type = DISPLAYCONFIG_DEVICE_INFO_TYPE.DISPLAYCONFIG_DEVICE_INFO_GET_ADVANCED_COLOR_INFO,
                        size = Marshal.SizeOf<DISPLAYCONFIG_GET_ADVANCED_COLOR_INFO>(),
                        adapterId = path.targetInfo.adapterId,
                        id = path.targetInfo.id
                    }
                };

                errorCode = DisplayConfigGetDeviceInfo(ref colorInfo);
                if (errorCode != 0) return null;
                // Returns only the enabled bit (0x2). A display that does not support advanced
                // color reports false here, not null.
                return colorInfo.advancedColorEnabled;
            }
            return null;
        }
    }
}
