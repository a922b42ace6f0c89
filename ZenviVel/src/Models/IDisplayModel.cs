using System.Windows;

namespace ZenviVel.Models;
/// <summary>
/// One physical display and its current and native modes.
/// </summary>
public interface IDisplayModel
{
    /// <summary>
    /// Model name of current Display
    /// </summary>
    string ModelName { get; }
    /// <summary>
    /// Serial Number of current Display
    /// </summary>
    string SerialNumber { get; }
    /// <summary>
    /// Device path of current Display
    /// </summary>
    string DevicePath { get; }
    /// <summary>
    /// Device name e.g. DisplayPort1
    /// </summary>
    string DeviceName { get; }
    /// <summary>
    /// Calibration target width
    /// </summary>
    int PhysicWidth { get; }
    /// <summary>
    /// Calibration target Height
    /// </summary>
    int PhysicHeight { get; }
    /// <summary>
    /// Model manufacturer
    /// </summary>
    string ManufacturerId { get; }
    /// <summary>
    /// Display area
    /// </summary>
    /// <returns></returns>
    Rect GetDisplayArea();
    /// <summary>
    /// Get current display's scaling factor
    /// </summary>
    /// <returns></returns>
    double GetScalingFactor();
    /// <summary>
    /// Get display setting
    /// </summary>
    /// <returns></returns>
    DotNetMonitorInfoCLR.DisplaySetting GetCurrentSetting();
    /// <summary>
    /// Get current display's native setting(resolution, fps)
    /// </summary>
    /// <returns></returns>
    DotNetMonitorInfoCLR.DisplaySetting GetNativeSetting();
    /// <summary>
    /// Set current display setting
    /// </summary>
    /// <returns></returns>
    bool SetDisplaySetting(DotNetMonitorInfoCLR.DisplaySetting setting);
}
