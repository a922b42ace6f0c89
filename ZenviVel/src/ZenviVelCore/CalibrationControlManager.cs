using ZenviVel.Calibrator;
using ZenviVel.CalibrationTarget;
using ZenviVel.Models;
using ZenviVel.MessageBroker;
using ZenviVel.Utilities;
using ZenviVel.DataType;
using System;
using System.Reflection;
using System.Windows;
using System.Threading.Tasks;
using System.Net.Http;
using System.Threading;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Timer = System.Threading.Timer;
using ZenviVel.ZenviVelCore;



namespace ZenviVel.ZenviVelCore
{
    public class CalibrationControlManager
    {
        /// <summary>
        ///  所有權限層級
        /// </summary>
        public enum AccessPriority : int
        {
            Idle = 0,
            Appointment = 1,
            App = 2,
            Cloud = 3,
            Calibrating = 4
        }


        public string ModelName
        {
            get
            {
                return _modelName;
            }
        }

        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
        }

        public IProArtMessageCenter MessageCenter { get; private set; }

        private bool _isCalibration = false;
        public CalibrationPreConfigHelper PreConfigHelper { get; set; } = null;

        public bool IsBlackScreenFlag { get; private set; } = false;

        public bool IsInitial { get; private set; } = false;

        public bool IsConnectMonitor
        {
            get
            {
                if (CalibrationControl != null)
                    return CalibrationControl.IsMonitorConnected;
                return false;
            }
        }

        public bool IsConnectSensor
        {
            get
            {
                if (CalibrationControl != null)
                    return CalibrationControl.IsSensorConnected;
                return false;
            }
        }

        /// <summary>
        /// 是否使用
        /// </summary>
        public bool IsBusy { get; private set; } = false;


        public ICalibrationControl CalibrationControl
        {
            get
            {
                if (IsInitial)
                    return _calibratorControl;
                return null;
            }
        }

        public string MutexOwner
        {
            get
            {
                lock (_trackingLock)
                {
                    return _mutexOwner;
                }
            }
        }

        public DateTime? MutexAcquiredTime
        {
            get
            {
                lock (_trackingLock)
                {
                    return _mutexAcquiredTime;
                }
            }
        }

        /// <summary>
        /// Null when no holder is tracked. Measured against local DateTime.Now, so a clock change
        /// during the hold skews the value.
        /// </summary>
        public TimeSpan? MutexHoldDuration
        {
            get
            {
                lock (_trackingLock)
                {
                    return _mutexAcquiredTime.HasValue ?
                        DateTime.Now - _mutexAcquiredTime.Value :
                        null;
                }
            }
        }

        public string GetMutexStackTrace()
        {
            lock (_trackingLock)
            {
                return _mutexStackTrace;
            }
        }

        private ILogger _logger = null;
        private ICalibrationControl _calibratorControl = null;
        private IDisplayModel _connectedDisplay;
        private string _modelName = string.Empty;
        private string _serialNumber = string.Empty;
        Mutex _mutex;

        // 追蹤 Mutex 持有者資訊（用於診斷死鎖問題）
        private static string _mutexOwner = null;
        private static DateTime? _mutexAcquiredTime = null;
        private static string _mutexStackTrace = null;
        private static readonly object _trackingLock = new object();

        public CalibrationControlManager(IProArtMessageCenter messageCenter)
        {
            MessageCenter = messageCenter;
            // Named mutex is shared across every process on the machine, so only one manager
            // system-wide can hold a calibration session at a time. initiallyOwned is false, so
            // construction never blocks.
            _mutex = new Mutex(false, "CalibrationControlManagerMutex");
        }

        /// <summary>
        /// WaitOne that counts an abandoned mutex as acquired: the exception is thrown only once
        /// this thread owns it, so it must be kept and later released like any other.
        /// </summary>
        private bool WaitMutex(int waitTimeout)
        {
            try
            {
                return _mutex.WaitOne(waitTimeout);
            }
            catch (AbandonedMutexException ex)
            {
                _logger?.LogWarning(ex, "Mutex was abandoned by its previous holder and is now owned");
                return true;
            }
        }

        /// <summary>
        /// 獲取調用者信息（用於除錯）
        /// </summary>
        private string GetCallerInfo(int skipFrames = 2)
        {
            try
            {
                var stackTrace = new StackTrace(skipFrames, true);
                var frames = stackTrace.GetFrames();

                if (frames != null && frames.Length > 0)
                {
                    // 尋找第一個不是 CalibrationControlManager 的調用者
                    var callerFrame = frames.FirstOrDefault(f =>
                    {
                        var method = f.GetMethod();
                        return method != null &&
                               method.DeclaringType != null &&
                               method.DeclaringType != typeof(CalibrationControlManager);
                    });

                    if (callerFrame != null)
                    {
                        var method = callerFrame.GetMethod();
                        if (method?.DeclaringType != null)
                        {
                            var fileName = callerFrame.GetFileName();
                            var lineNumber = callerFrame.GetFileLineNumber();
                            var methodName = $"{method.DeclaringType.Name}.{method.Name}";

                            if (!string.IsNullOrEmpty(fileName) && lineNumber > 0)
                            {
                                methodName += $" (Line {lineNumber})";
                            }

                            return methodName;
                        }
                    }
                }

                return "Unknown Caller";
            }
            catch (Exception ex)
            {
                _logger?.LogWarning(ex, "無法獲取調用者信息");
                return "Error Getting Caller";
            }
        }

        /// <summary>
        /// 捕獲調用者身份上下文（用於 BackgroundWorker 等異步場景）
        /// 在 UI 線程調用此方法捕獲調用者信息，然後傳遞到 BackgroundWorker 內部使用
        /// </summary>
        /// <param name="skipFrames">跳過的堆疊幀數</param>
        /// <returns>調用者信息字符串</returns>
        public static string CaptureCallerContext(int skipFrames = 1)
        {
            try
            {
                var stackTrace = new StackTrace(skipFrames, true);
                var frames = stackTrace.GetFrames();

                if (frames != null && frames.Length > 0)
                {
                    // 取第一個堆疊幀作為調用者
                    var callerFrame = frames.FirstOrDefault();

                    if (callerFrame != null)
                    {
                        var method = callerFrame.GetMethod();
                        if (method?.DeclaringType != null)
                        {
                            var fileName = callerFrame.GetFileName();
                            var lineNumber = callerFrame.GetFileLineNumber();
                            var methodName = $"{method.DeclaringType.Name}.{method.Name}";

                            if (!string.IsNullOrEmpty(fileName) && lineNumber > 0)
                            {
                                methodName += $" (Line {lineNumber})";
                            }

                            return $"[BGWorker from {methodName}]";
                        }
                    }
                }

                return "[BGWorker from Unknown]";
            }
            catch
            {
                return "[BGWorker from Error]";
            }
        }

        public async Task<bool> InitialCalibrateControl(IDisplayModel displayModel, ILogger logger, int waitTimeout = 5000, bool isCalibration = true, bool isAutoControl = false, string callerContext = null)
        {
            _logger = logger;
            _isCalibration = isCalibration;
            _connectedDisplay = displayModel;

            _logger?.LogInformation($"{nameof(InitialCalibrateControl)}");

            try
            {
                // 記錄等待 Mutex 前的調用者和 Mutex 狀態（使用傳入的上下文或捕獲當前上下文）
                var callerInfo = string.IsNullOrEmpty(callerContext) ? GetCallerInfo() : callerContext;
                _logger?.LogDebug($"Wait Mutex (timeout={waitTimeout}ms, caller={callerInfo})");

                // 檢查 Mutex 當前狀態
                lock (_trackingLock)
                {
                    if (_mutexOwner != null)
                    {
                        var holdTime = _mutexAcquiredTime.HasValue ?
                            DateTime.Now - _mutexAcquiredTime.Value :
                            TimeSpan.Zero;
                        _logger?.LogWarning($"Mutex is occupied: Owner={_mutexOwner}, HoldTime={holdTime.TotalMilliseconds}ms");
                    }
                }

                // WaitOne blocks up to waitTimeout ms; a timeout falls through to return false
                // with IsInitial unchanged, so a later ReleaseResource skips ReleaseMutex. A mutex
                // abandoned by a holder that exited without releasing it is taken over.
                if (WaitMutex(waitTimeout))
                {
                    // 記錄 Mutex 獲取資訊
                    lock (_trackingLock)
                    {
                        _mutexOwner = $"{callerInfo} -> InitialCalibrateControl[{displayModel.ModelName}/{displayModel.SerialNumber}]";
                        _mutexAcquiredTime = DateTime.Now;
                        _mutexStackTrace = new StackTrace(true).ToString();
                    }

                    _logger?.LogInformation($"Accquired Mutex: {callerInfo} -> InitialCalibrateControl[{displayModel.ModelName}/{displayModel.SerialNumber}]");


                    // Set before the controller swap so that CalibrationControl returns the new
                    // controller only after the mutex is held; it must stay true while the mutex
                    // is held, because ReleaseResource releases only when IsInitial is true.
                    IsInitial = true;

                    {
                        //DisconnectCalibrator
                        if (_calibratorControl != null)
                        {
                            if (_calibratorControl.IsSensorConnected)
                            {
                                _calibratorControl.DisconnectSensor();
                            }

                            if (_calibratorControl.IsMonitorConnected)
                            {
                                _calibratorControl.DisconnectMonitor();
                            }
                        }


                        // Model name "TEST_MODEL" selects the simulated controller; any other
                        // name, including an empty one, gets the real controller. A null ModelName
                        // throws here and is caught as an initialization failure.
                        if (displayModel.ModelName.Equals("TEST_MODEL"))
                        {
                            _calibratorControl = new DummyCalibrationControl(displayModel, logger);

                        }
                        else
                        {
                            _calibratorControl = new HITCalibrationControl(displayModel, logger);
                        }

                        if (isCalibration)
                        {
                            if (PreConfigHelper != null)
                            {
                                // Backup must happen before PrepareCalibration changes settings,
                                // so RecoverStatus in ReleaseResource has a state to restore.
                                await PreConfigHelper.BackupCurrentStatus();
                                // Display-setting events are suppressed while settings are changed
                                // on purpose; the finally block re-enables them.
                                MessageCenter.Publish(this, new EventHandlerControlMessage(EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, false));

                                // Auto control passes 10000 to PrepareCalibration and manual
                                // passes 0; the unit-test overload passes 2000 for manual.
                                if (isAutoControl)
                                    IsBlackScreenFlag = await PreConfigHelper.PrepareCalibration(10000);
                                else
                                    IsBlackScreenFlag = await PreConfigHelper.PrepareCalibration(0);

                                if (IsBlackScreenFlag)
                                {
                                    // When preparation blanked the screen, wait 2000 ms before
                                    // returning so the display settles before measurement.
                                    await Task.Delay(2000);
                                }
                            }
                        }


                        _modelName = displayModel.ModelName;
                        _serialNumber = displayModel.SerialNumber;
                    }

                    return true;
                }

                _logger?.LogError("Inital CalibrateControl failed, wait for mutex timeout.");
                return false;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Initial CalibrateControl Failed.");
                return false;
            }
            finally
            {
                // Runs on every exit path, including timeout and exceptions, so display-setting
                // events are always re-enabled after the false published during preparation.
                MessageCenter.Publish(this, new EventHandlerControlMessage(EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, true));
            }
        }

        //Unit Test
        public async Task<bool> InitialCalibrateControl(string modelName, string serialNumber, ILogger logger, int waitTimeout = 5000, bool isCalibration = true, bool isAutoControl = false, string callerContext = null)
        {
            _logger = logger;
            _isCalibration = isCalibration;

            _logger?.LogInformation($"{nameof(InitialCalibrateControl)}");

            var callerInfo = string.IsNullOrEmpty(callerContext) ? GetCallerInfo() : callerContext;
            _logger?.LogDebug($"等待 Mutex (timeout={waitTimeout}ms, caller={callerInfo})");

            // 檢查 Mutex 當前狀態
            lock (_trackingLock)
            {
                if (_mutexOwner != null)
                {
                    var holdTime = _mutexAcquiredTime.HasValue ?
                        DateTime.Now - _mutexAcquiredTime.Value :
                        TimeSpan.Zero;
                    _logger?.LogWarning($"Mutex 當前被占用: Owner={_mutexOwner}, HoldTime={holdTime.TotalMilliseconds}ms");
                }
            }

            if (WaitMutex(waitTimeout))
            {
                // 記錄 Mutex 獲取資訊
                lock (_trackingLock)
                {
                    _mutexOwner = $"{callerInfo} -> InitialCalibrateControl[{modelName}/{serialNumber}]";
                    _mutexAcquiredTime = DateTime.Now;
                    _mutexStackTrace = new StackTrace(true).ToString();
                }

                _logger?.LogInformation($"Accquired Mutex: {callerInfo} -> InitialCalibrateControl[{modelName}/{serialNumber}]");

                IsInitial = true;

                {
                    //DisconnectCalibrator
                    if (_calibratorControl != null)
                    {
                        if (_calibratorControl.IsSensorConnected)
                        {
                            _calibratorControl.DisconnectSensor();
                        }

                        if (_calibratorControl.IsMonitorConnected)
                        {
                            _calibratorControl.DisconnectMonitor();
                        }
                    }

                    IDisplayModel dummy = new DummyDisplayModel(modelName, serialNumber);
                    switch (modelName)
                    {
                        case "TEST_MODEL":
                            _calibratorControl = new DummyCalibrationControl(dummy, logger);
                            break;
                        default:
                            _calibratorControl = new HITCalibrationControl(dummy, logger);
                            break;
                    }

                    if (isCalibration)
                    {
                        if (PreConfigHelper != null)
                        {
                            await PreConfigHelper.BackupCurrentStatus();

                            MessageCenter.Publish(this, new EventHandlerControlMessage(EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, false));

                            if (isAutoControl)
                                IsBlackScreenFlag = await PreConfigHelper.PrepareCalibration(10000);
                            else
                                IsBlackScreenFlag = await PreConfigHelper.PrepareCalibration(2000);

                            if (IsBlackScreenFlag)
                            {
                                await Task.Delay(2000);
                            }

                            MessageCenter.Publish(this, new EventHandlerControlMessage(EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, true));
                        }
                    }


                    _modelName = modelName;
                    _serialNumber = serialNumber;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// async void, so callers cannot await completion and exceptions do not reach them; all
        /// failures are logged here instead. Any code after the first await can run after the
        /// caller has returned.
        /// </summary>
        public async void ReleaseResource()
        {
            _logger?.LogInformation($"{nameof(ReleaseResource)}");
            try
            {
                if (_calibratorControl != null)
                {
                    if (_calibratorControl.IsSensorConnected)
                    {
                        _calibratorControl.DisconnectSensor();
                    }

                    if (_calibratorControl.IsMonitorConnected)
                    {
                        _calibratorControl.DisconnectMonitor();
                    }

                }

                // After a blank-screen preparation, pause 500 ms following the disconnect before
                // restoring settings.
                if (IsBlackScreenFlag)
                {
                    _logger?.LogInformation($"Wait for disconnect monitor");
                    await Task.Delay(500);
                }

                IsBlackScreenFlag = false;



                if (IsInitial)
                {
                    try
                    {
                        // Cleared before recovery and release so that a second call skips
                        // ReleaseMutex rather than releasing twice.
                        IsInitial = false;
                        if (_isCalibration && PreConfigHelper != null)
                        {
                            MessageCenter.Publish(this, new EventHandlerControlMessage(EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, false));
                            // Recovery is blocked on synchronously before the mutex is released,
                            // so the next holder never sees settings that are still being
                            // restored.
                            Task.Run(async () =>
                            {
                                await PreConfigHelper.RecoverStatus();
                            }).Wait();
                        }

                        // 清除 Mutex 追蹤資訊並記錄釋放
                        lock (_trackingLock)
                        {
                            var releasedOwner = _mutexOwner;
                            var holdDuration = _mutexAcquiredTime.HasValue ?
                                DateTime.Now - _mutexAcquiredTime.Value :
                                TimeSpan.Zero;

                            _mutexOwner = null;
                            _mutexAcquiredTime = null;
                            _mutexStackTrace = null;

                            _logger?.LogInformation($"釋放 Mutex: Owner={releasedOwner}, HoldTime={holdDuration.TotalMilliseconds}ms");
                        }

                        // A Mutex must be released by the thread that acquired it. Because of the
                        // awaits in both methods, this may run on another thread, which throws
                        // ApplicationException, caught below.
                        _mutex.ReleaseMutex();
                    }
                    catch (ApplicationException ex)
                    {
                        _logger?.LogError(ex, "ReleaseMutex failed - Mutex was not owned by current thread");
                    }
                }
                else
                {
                    _logger?.LogDebug("ReleaseResource called but IsInitial=false, skipping Mutex release");
                }

                // Model and serial are cleared even when the mutex was not held.
                _modelName = string.Empty;
                _serialNumber = string.Empty;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "ReleaseResource failed");
            }
            finally
            {
                MessageCenter.Publish(this, new EventHandlerControlMessage(EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, true));
            }
        }
    }


    /// <summary>
    /// 供Unit Test調用
    /// </summary>
    public class DummyCalibrationControl : ICalibrationControl
    {
        private int _ucIndex = 1;
        private int _ucSize = 3;
        public ILogger Logger { get; set; } = null;

        public IDisplayModel CurrentDisplay { get; set; }

        public int LastError { get; private set; } = 0;

        public bool IsMonitorConnected { get; private set; } = false;

        public bool IsSensorConnected { get; private set; } = false;


        public DummyCalibrationControl(IDisplayModel currentDisplay, ILogger logger)
        {
            Logger = logger;
            this.CurrentDisplay = currentDisplay;
        }

        public List<CalibrationResult> CalibratePresetMode(ICalibrationData data, ZenviVelInterface apiInterface)
        {
            return new List<CalibrationResult>();
        }

        public CalibrationResult CalibrateUserMode(ICalibrationData data, ZenviVelInterface apiInterface)
        {
            return null;
        }

        public bool ConnectMonitor(string modelName, string serialNumber)
        {
            Logger?.LogInformation($"Connect Monitor " + modelName + " - " + serialNumber);

            return true;
        }

        public bool ConnectSensor(CalibratorConnectParameter connectParameter)
        {
            Logger?.LogInformation($"Connect Sensor {connectParameter.InstrumentType.GetCalibratorType()}");

            return true;
        }

        public bool DisconnectMonitor()
        {
            Logger?.LogInformation($"Disconnect Monitor");
            return true;
        }

        public bool DisconnectSensor()
        {
            Logger?.LogInformation($"Disconnect Sensor");
            return true;
        }

        public bool ApplyPresetMode(int index, string filePath, bool isLastData)
        {
            string msg = $"[DummyCalibrationControl]ApplyPresetMode: index[{index}], filePath:[{filePath}], isLastData:[{isLastData}]";
            Logger?.LogInformation(msg);

            return true;
        }

        public bool ApplyUserMode(int index, string filePath)
        {
            string msg = $"[DummyCalibrationControl]ApplyUserMode: index[{index}], filePath:[{filePath}]";
            Logger?.LogInformation(msg);

            return true;
        }

        public bool SetWarmUpBrightnessLimited(int mode, int target, ZenviVelInterface apiInterface)
        {
            string msg = $"[DummyCalibrationControl]SetWarmUpBrightnessLimited: mode:[{mode}], target:[{target}]";
            Logger?.LogInformation(msg);

            return true;
        }

        public bool SetWarmUpBrightnessNits(int mode, int target, ZenviVelInterface apiInterface)
        {
            string msg = $"[DummyCalibrationControl]SetWarmUpBrightnessNits: mode:[{mode}], target:[{target}]";
            Logger?.LogInformation(msg);

            return true;
        }

        public bool SettingCorrelationEnv(bool isUcOn, bool isLowLight)
        {
            string msg = $"[DummyCalibrationControl]SettingCorrleationEnv: isUcOn[{isUcOn}], isLowLight[{isLowLight}]";
            Logger?.LogInformation(msg);

            return true;
        }

        public bool StartCorrelation(bool uniformityStatus, ZenviVelInterface apiInterface, ICorrelationData correlationData)
        {
            return true;
        }

        /// <summary>
        /// Always reports correlation as supported and uniformity correction as not supported.
        /// </summary>
        public bool GetCorrelationSupportStatus(ref bool isSupportCorrelation, ref bool isSupportUc)
        {
            isSupportCorrelation = true;
            isSupportUc = false;
            return true;
        }

        public bool ResetPresetMode(List<int> modeIndexList)
        {
            return true;
        }

        //For User Mode Calibrate,Measure Uni by Unit Test
        public int MeasureUniformity(UserModeTarget target, ZenviVelInterface apiInterface)
        {
            //Simulate Uniformity Measure
            apiInterface.ShowColorPattern(System.IntPtr.Zero, 255, 255, 255);
            Thread.Sleep(300);
            apiInterface.ShowColorPattern(System.IntPtr.Zero, 192, 192, 192);
            Thread.Sleep(300);
            apiInterface.ShowColorPattern(System.IntPtr.Zero, 128, 128, 128);
            Thread.Sleep(300);
            apiInterface.ShowColorPattern(System.IntPtr.Zero, 64, 64, 64);
            Thread.Sleep(300);
            apiInterface.ShowColorPattern(System.IntPtr.Zero, 0, 0, 0);
            Thread.Sleep(300);
            apiInterface.ShowColorPattern(System.IntPtr.Zero, 255, 255, 255);

            // Returns indices 1 through _ucSize, one per call, then -1. Example: for 3x3, calls
            // return 1..9 and the tenth returns -1. InitialUnifomrityEnviroment resets the
            // sequence.
            if (_ucIndex <= _ucSize)
            {
                // -1 is returned once all points are measured
                return _ucIndex++;
            }
            else
            {
                return -1;
            }

        }

        /// <summary>
        /// Other UniformityConfig values leave _ucSize unchanged, which is 3 by default or the last
        /// size set; the index is always reset to 1.
        /// </summary>
        public int InitialUnifomrityEnviroment(UserModeTarget target, ZenviVelInterface apiInterface)
        {
            switch (target.UniformityTarget)
            {
                case UniformityConfig.Uniformity_3x3:
                    _ucSize = 3 * 3;
                    break;
                case UniformityConfig.Uniformity_5x5:
                    _ucSize = 5 * 5;
                    break;
            }

            _ucIndex = 1;
            return 0;
        }

        public int GetOsdMode()
        {
            throw new NotImplementedException();
        }

        public bool SetOsdMode(int mode)
        {
            return true;
        }

        public UserModeInfo GetUserModeInfor()
        {
            throw new NotImplementedException();
        }

        public bool RenameUserMode(int mode, string newName)
        {
            return true;
        }

        public string GetCurrentUserModeName(int mode, int maxLength)
        {
            throw new NotImplementedException();
        }

        public bool ResetUserModeRename(int mode)
        {
            return true;
        }

        public bool ConnectMonitor(string modelName, string serialNumber, bool forceConnect = false)
        {
            return true;
        }

        public List<CalibratorProfile> GetCalibratorProfileList()
        {
            Logger?.LogInformation($"Get Calibrator Profile List");
            return new List<CalibratorProfile>();
        }

        public bool SetCalibraotrProfile(CalibratorProfile profile)
        {
            Logger?.LogInformation($"Set Calibrator Profile: " + JsonConvert.SerializeObject(profile, Formatting.Indented));
            return true;
        }

        public bool CalibratorZeroCalibration()
        {
            Logger?.LogInformation($"Calibrator Zero Calibration");
            return true;
        }

        public bool SoftwareConnectMonitor()
        {
            throw new NotImplementedException();
        }

        public bool SoftwareDisconnectMonitor()
        {
            throw new NotImplementedException();
        }

        public bool InitialMeasureEnviroment(ICalibrationData data, ZenviVelInterface apiInterface)
        {
            throw new NotImplementedException();
        }

        public double GetBrightnessFromSensor()
        {
            throw new NotImplementedException();
        }

        public bool StartCalibration(ICalibrationData data, ZenviVelInterface apiInterface)
        {
            throw new NotImplementedException();
        }

        public CalibrationResult StartValidation(ICalibrationData data, ZenviVelInterface apiInterface)
        {
            throw new NotImplementedException();
        }
        public int ImportSelfKReport() => throw new NotImplementedException();

        public bool GetEmbeddedSensorSupport(ref int hasEmbeddedSensor, ref int isSupportSensorCorr, ref int sensorLocation) => throw new NotImplementedException();
    }
}
