using Microsoft.Extensions.Logging;
using ZenviVel.Calibrator;
using ZenviVel.CalibrationTarget;
using ZenviVel.DataType;
using ZenviVel.Models;
using System.Collections.Generic;

namespace ZenviVel.ZenviVelCore;
/// <summary>
/// Main calibration API. Connect the monitor and sensor before measuring or calibrating; a failed
/// call leaves its code in LastError, which is zero when no error has occurred. Methods that take a
/// ZenviVelInterface draw patterns through its native callbacks, so its delegates must
/// stay alive for the whole call. Correlation needs SettingCorrelationEnv first, and uniformity
/// measuring needs InitialUnifomrityEnviroment first.
/// </summary>
public interface ICalibrationControl
{

    /// <summary>
    /// Gets the logger instance used for diagnostic output and event tracking in the calibration workflow.
    /// </summary>
    ILogger Logger { get; }
    /// <summary>
    /// Gets the display model instance that represents the current monitor being managed.
    /// </summary>
    IDisplayModel CurrentDisplay { get; }
    /// <summary>
    /// Gets the error code representing the most recent operation failure, or zero if no error has occurred.
    /// </summary>
    int LastError { get; }
    /// <summary>
    /// Gets a value indicating whether the monitor is currently connected.
    /// </summary>
    bool IsMonitorConnected { get; }
    /// <summary>
    /// Gets a value indicating whether the sensor is currently connected.
    /// </summary>
    bool IsSensorConnected { get; }
    /// <summary>
    /// Method to connect monitor
    /// </summary>
    /// <param name="modelName">Model name of current monitor</param>
    /// <param name="serialNumber">Serial number of current monitor</param>
    /// <param name="forceConnect">If Connect by force</param>
    /// <returns>Success or not</returns>
    bool ConnectMonitor(string modelName, string serialNumber, bool forceConnect = true);
    /// <summary>
    /// Method to disconnect Monitor
    /// </summary>
    /// <returns></returns>
    bool DisconnectMonitor();
    /// <summary>
    /// Setting correlation environment
    /// </summary>
    /// <param name="isUcOn"></param>
    /// <param name="isLowLight"></param>
    /// <returns></returns>
    bool SettingCorrelationEnv(bool isUcOn, bool isLowLight);
    /// <summary>
    /// Set for monitor to run till set brightness in nits
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    bool SetWarmUpBrightnessNits(int mode, int target, ZenviVelInterface apiInterface);
    /// <summary>
    /// Set for monitor to run till set brightness in percentage
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    bool SetWarmUpBrightnessLimited(int mode, int target, ZenviVelInterface apiInterface);
    /// <summary>
    /// Start Correlation
    /// </summary>
    /// <param name="uniformityStatus"></param>
    /// <param name="apiInterface"></param>
    /// <param name="correlationData"></param>
    /// <returns></returns>
    bool StartCorrelation(bool uniformityStatus, ZenviVelInterface apiInterface, ICorrelationData correlationData);
    /// <summary>
    /// Initialize uniformity measure environment
    /// </summary>
    /// <param name="target"></param>
    /// <param name="apiInterface"></param>
    /// <returns></returns>
    int InitialUnifomrityEnviroment(UserModeTarget target, ZenviVelInterface apiInterface);
    /// <summary>
    /// Measure uniformity
    /// </summary>
    /// <param name="target"></param>
    /// <param name="apiInterface"></param>
    /// <returns></returns>
    int MeasureUniformity(UserModeTarget target, ZenviVelInterface apiInterface);
    /// <summary>
    /// Set user mode to monitor
    /// </summary>
    /// <param name="index"></param>
    /// <param name="filePath">file path in json format</param>
    /// <returns>Success or not</returns>
    bool ApplyUserMode(int index, string filePath);
    /// <summary>
    /// Set preset mode to the monitor
    /// </summary>
    /// <param name="index"></param>
    /// <param name="filePath">File path of based data of the mode</param>
    /// <param name="isLastData">Whether it is last data</param>
    /// <returns></returns>
    bool ApplyPresetMode(int index, string filePath, bool isLastData);
    /// <summary>
    /// Get whether monitor supports Correlation and UniformityCorrection
    /// </summary>
    /// <param name="isSupportCorrelation"></param>
    /// <param name="isSupportUc"></param>
    /// <returns></returns>
    bool GetCorrelationSupportStatus(ref bool isSupportCorrelation, ref bool isSupportUc);
    /// <summary>
    /// Reset specific preset mode
    /// </summary>
    /// <param name="modeIndexList"></param>
    /// <returns></returns>
    bool ResetPresetMode(List<int> modeIndexList);
    /// <summary>
    /// Get current OSD mode(user or preset).
    /// </summary>
    /// <returns></returns>
    int GetOsdMode();
    /// <summary>
    /// Set current osd mode
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns>
    bool SetOsdMode(int mode);
    /// <summary>
    /// Get all modes information
    /// </summary>
    /// <returns></returns>
    UserModeInfo GetUserModeInfor();
    /// <summary>
    /// Rename User Mode
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="newName"></param>
    /// <returns></returns>
    bool RenameUserMode(int mode, string newName);
    /// <summary>
    /// Get current User Mode Name
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="maxLength"></param>
    /// <returns></returns>
    string GetCurrentUserModeName(int mode, int maxLength);
    /// <summary>
    /// Reset User Mode Name
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns>
    bool ResetUserModeRename(int mode);
    /// <summary>
    /// Calibrate user mode
    /// </summary>
    /// <param name="data"></param>
    /// <param name="apiInterface"></param>
    /// <returns></returns>
    CalibrationResult CalibrateUserMode(ICalibrationData data, ZenviVelInterface apiInterface);
    /// <summary>
    /// Calibrate preset mode
    /// </summary>
    /// <param name="data"></param>
    /// <param name="apiInterface"></param>
    /// <returns></returns>
    List<CalibrationResult> CalibratePresetMode(ICalibrationData data, ZenviVelInterface apiInterface);
    /// <summary>
    /// Connect sensor with calibratior parameter
    /// </summary>
    /// <param name="connectParameter"></param>
    /// <returns></returns>
    bool ConnectSensor(CalibratorConnectParameter connectParameter);
    /// <summary>
    /// Get supported calibrator profile list
    /// </summary>
    /// <returns></returns>
    List<CalibratorProfile> GetCalibratorProfileList();
    /// <summary>
    /// Set calibrator profile
    /// </summary>
    /// <param name="profile"></param>
    /// <returns></returns>
    bool SetCalibraotrProfile(CalibratorProfile profile);
    /// <summary>
    /// Run zero calibration of the calibrator
    /// </summary>
    /// <returns></returns>
    bool CalibratorZeroCalibration();
    /// <summary>
    /// Disconnect sensor
    /// </summary>
    /// <returns></returns>
    bool DisconnectSensor();
    /// <summary>
    /// Connect monitor for software calibration
    /// </summary>
    /// <returns></returns>
    bool SoftwareConnectMonitor();
    /// <summary>
    /// Disconnect monitor for software calibration
    /// </summary>
    /// <returns></returns>
    bool SoftwareDisconnectMonitor();
    /// <summary>
    /// Buil measure envirament within OSD and dislay pattern window
    /// </summary>
    /// <param name="data"></param>
    /// <param name="apiInterface"></param>
    /// <returns></returns>
    bool InitialMeasureEnviroment(ICalibrationData data, ZenviVelInterface apiInterface);
    /// <summary>
    /// Get brightness from sensor
    /// </summary>
    /// <returns></returns>
    double GetBrightnessFromSensor();
    /// <summary>
    /// Start hardware calibration
    /// </summary>
    /// <param name="data"></param>
    /// <param name="apiInterface"></param>
    /// <returns></returns>
    bool StartCalibration(ICalibrationData data, ZenviVelInterface apiInterface);
    /// <summary>
    /// Do validation
    /// </summary>
    /// <param name="data"></param>
    /// <param name="apiInterface"></param>
    /// <returns></returns>
    CalibrationResult StartValidation(ICalibrationData data, ZenviVelInterface apiInterface);
    /// <summary>
    /// Import Selfk report
    /// </summary>
    /// <returns></returns>
    int ImportSelfKReport();
    /// <summary>
    /// Fills three int flags through ref parameters; the return value reports only whether the
    /// query succeeded.
    /// </summary>
    bool GetEmbeddedSensorSupport(ref int hasEmbeddedSensor, ref int isSupportSensorCorr, ref int sensorLocation);
}
