// Stand-in for DotNetMonitorInfoCLR.DisplaySetting of the native monitor library: one display mode
// (position on the desktop, resolution, refresh rate, orientation).
namespace DotNetMonitorInfoCLR;

public class DisplaySetting
{
    public int Left { get; set; }

    public int Top { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    /// <summary>Refresh rate in Hz.</summary>
    public double DisplayFrequency { get; set; }

    public int Orientation { get; set; }
}
