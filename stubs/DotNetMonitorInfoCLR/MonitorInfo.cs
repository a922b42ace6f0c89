// Stand-in for DotNetMonitorInfoCLR.MonitorInfo of the native monitor library. The real one reads
// the attached monitors (EDID, DDC/CI) from the graphics driver; this machine has none to read, so
// GetAllMonitor finds no monitor and a MonitorInfo only reports the values it was given and the
// setting last applied to it.
namespace DotNetMonitorInfoCLR;

public class MonitorInfo
{
    private readonly string _modelName;
    private readonly string _serialNumber;
    private readonly string _devicePath;
    private readonly string _deviceName;
    private readonly string _manufactureId;
    private readonly string _cableSource;
    private readonly bool _isPrimary;
    private readonly int _physicWidth;
    private readonly int _physicHeight;
    private readonly double _scaleFactor;
    private readonly DisplaySetting _defaultSetting;
    private DisplaySetting _currentSetting;

    public MonitorInfo(string modelName, string serialNumber, string devicePath, string deviceName,
        string manufactureId, string cableSource, bool isPrimary, int physicWidth, int physicHeight,
        double scaleFactor, DisplaySetting defaultSetting)
    {
        _modelName = modelName;
        _serialNumber = serialNumber;
        _devicePath = devicePath;
        _deviceName = deviceName;
        _manufactureId = manufactureId;
        _cableSource = cableSource;
        _isPrimary = isPrimary;
        _physicWidth = physicWidth;
        _physicHeight = physicHeight;
        _scaleFactor = scaleFactor;
        _defaultSetting = defaultSetting;
        _currentSetting = defaultSetting;
    }

    /// <summary>
    /// The monitors attached to the desktop. No monitor can be read here, so the list is empty.
    /// </summary>
    public static List<MonitorInfo> GetAllMonitor()
    {
        return new List<MonitorInfo>();
    }

    public string GetModelName() => _modelName;

    public string GetSerialNumber() => _serialNumber;

    public string GetDevicePath() => _devicePath;

    public string GetDeviceName() => _deviceName;

    public string GetManufactureId() => _manufactureId;

    public string GetCableSource() => _cableSource;

    public bool IsPrimary() => _isPrimary;

    /// <summary>Physical width in mm.</summary>
    public int GetPhysicWidth() => _physicWidth;

    /// <summary>Physical height in mm.</summary>
    public int GetPhysicHeight() => _physicHeight;

    public double GetScaleFactor() => _scaleFactor;

    public DisplaySetting GetCurrentSetting() => _currentSetting;

    /// <summary>The monitor's native mode.</summary>
    public DisplaySetting GetDefaultSetting() => _defaultSetting;

    public bool SetDisplaySetting(DisplaySetting setting)
    {
        _currentSetting = setting;
        return true;
    }
}
