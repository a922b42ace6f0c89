/*
 * Runs one scheduled appointment reminder from a window that hides itself and then closes. The
 * constructor loads the appointment, looking locally first and then in the cloud. When the window
 * loads, it subscribes to display changes and starts a background worker, whose work is sent back
 * onto the window's dispatcher. A plain reminder only shows a dialog. A last reminder checks the
 * display, offers calibration and, for cloud appointments, publishes a task update with upload
 * data. On completion, a monthly appointment's scheduler task is registered again, the chosen
 * power action runs unless the user cancelled, and the window closes.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ZenviVel.Appointment;
using ZenviVel.DataType;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.Logger;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ProArtAgentApp.AIOTDevice.APIORM;
using ZenviVel.CalibrateWindow;
using ZenviVel.Utilities;
using PelneZaContracts.DataType;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace ZenviVel.ProArtScheduler
{
    /// <summary>
    /// AppointmentSchedulerWindow.xaml 的互動邏輯
    /// </summary>
    public partial class AppointmentSchedulerWindow : Window
    {
        /// <summary>
        /// Set once in the constructor. It is used to publish page and task-update messages and to
        /// subscribe to display changes.
        /// </summary>
        public IProArtMessageCenter MessageCenter { get; private set; }

        /// <summary>
        /// Starts empty and is replaced only when a calibration run succeeds. Its history names
        /// become the profile-name details of a successful cloud task update.
        /// </summary>
        public List<HistoryModel> HistoryList { get; private set; } = new List<HistoryModel>();

        private ILogger _logger;
        private string _appoId;
        /// <summary>
        /// Chooses the DoWork branch: true runs the calibration flow and sets a worker result,
        /// while false only shows the reminder.
        /// </summary>
        private bool _isLastReminder = false;
        /// <summary>
        /// Replaced whole by each display-change message. The last-reminder flow looks up the
        /// appointment's display here by serial number, so the list is empty until the subscription
        /// made on load delivers one.
        /// </summary>
        private List<IDisplayModel> _displayLists = new List<IDisplayModel>();
        /// <summary>
        /// Null when neither the local nor the cloud lookup finds the appointment, or when the
        /// cloud lookup is denied. The work and completion handlers both check for null before
        /// using it.
        /// </summary>
        private AppointmentData _currentAppointment;
        /// <summary>
        /// Its handlers are attached in the constructor, but the run starts only from
        /// Window_Loaded.
        /// </summary>
        private BackgroundWorker _backgroundWorker = new BackgroundWorker();
        private int _errorCode = 0;

        /// <summary>
        /// Filled with task ID, trigger time and source only for cloud appointments, before
        /// calibration. The same instance is then handed to AppointmentWindow.
        /// </summary>
        private ColorCenterMetaData _colorCenterMetaData = new ColorCenterMetaData();

        public AppointmentSchedulerWindow(string appoId, bool isLastReminder, ILogger logger, IProArtMessageCenter messgeCenter)
        {
            InitializeComponent();
            _appoId = appoId;
            _logger = logger;
            _isLastReminder = isLastReminder;
            MessageCenter = messgeCenter;

            // The cloud is queried only when the local lookup returns null. Only
            // UnauthorizedAccessException is caught, so any other failure of the cloud lookup
            // escapes the constructor.
            _currentAppointment = AppointmentHelper.GetAppointment(_appoId);
            if (_currentAppointment == null)
            {
                try
                {
                    _currentAppointment = AppointmentHelper.GetCloudAppointment(_appoId);
                }
                catch (UnauthorizedAccessException e)
                {
                    _logger.LogError(e, "UnauthorizedAccess at GetCloudAppointment");
                    _currentAppointment = null;
                }
            }

            _backgroundWorker.DoWork += BackgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The body runs on the window's dispatcher. Because it is an async lambda, Close is
            // reached only after the scheduler update has been awaited and any error dialog has
            // been dismissed.
            Dispatcher.Invoke(async () =>
            {
                // A monthly appointment has a one-time trigger, so it is re-registered on every run,
                // even when the reminder was cancelled or failed, and the next month's trigger
                // keeps existing.
                if (_currentAppointment is not null && _currentAppointment.Repeat == RepeatPolicy.Month)
                {
                    string path = RegistryHelper.InstalledPath;
                    if (string.IsNullOrEmpty(path))
                    {
                        // 使用執行檔所在的目錄
                        path = AppDomain.CurrentDomain.BaseDirectory;
                    }
                    // Now plus one day is the lower bound: the service's next-date rule takes the next
                    // date after tomorrow, at the appointment's own time of day.
                    var isSuccess = await TaskSchedulerHelper.Instance.AddModifyAppointment(path, _currentAppointment, DateTimeOffset.Now.AddDays(1));
                    // On failure, the full appointment is logged and a modal error dialog owned by
                    // this window is shown. The window then goes on to close without retrying.
                    if (!isSuccess)
                    {
                        _logger.LogError("Upsert appointment failed.\n{Appointment}", JsonConvert.SerializeObject(_currentAppointment, Formatting.Indented));
                        MessageDialog dialog = new MessageDialog(false)
                        {
                            Title = Resource.string_error,
                            Message = "Can't update task scheduler. Please try again.",
                            ButtonType = MessageBoxButton.OK,
                            PositiveText = Resource.string_ok,
                            Owner = this
                        };
                        dialog.ShowDialog();
                    }
                    else
                    {
                        _logger.LogInformation("Upsert appointment success.\n{Appointment}", JsonConvert.SerializeObject(_currentAppointment, Formatting.Indented));
                    }
                }

                // e.Result is set only by the last-reminder branch. A plain reminder, an early
                // return or an exception during the work therefore never triggers a power action.
                // Any status other than Cancelled does trigger one, including failures:
                // MonitorNotConnected with a Sleep policy still puts the machine to sleep.
                if (e.Error == null && e.Result is AppointmentResultStatus appointmentResult)
                {
                    if (appointmentResult != AppointmentResultStatus.Cancelled)
                    {
                        // A null appointment, or any policy other than Sleep and ShutDown, matches
                        // no case and does nothing.
                        switch (_currentAppointment?.ActionAfterCalibration)
                        {
                            case ActionAfterCalibrationPolicy.Sleep:
                                PowerHelper.Sleep();
                                break;
                            case ActionAfterCalibrationPolicy.ShutDown:
                                PowerHelper.ShutDown();
                                break;
                        }
                    }
                }
                
                Close();
            });
        }

        private void BackgroundWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            // The work is sent back onto the window's dispatcher because it creates and shows
            // dialogs, and the worker thread just waits for it. An exception thrown inside reaches
            // the completion handler as e.Error.
            Dispatcher.Invoke(() =>
            {
                // The host window stays hidden, and only the dialogs opened below are visible.
                Hide();

                if (_isLastReminder)
                {
                    // With no appointment or no start date, e.Result stays null, so completion
                    // does only the monthly re-registration and closes.
                    if (_currentAppointment == null) return;
                    if (!_currentAppointment.StartDate.HasValue) return;
                    // Converting the current time into the appointment's offset makes the hour
                    // test below, and the date used to build triggerTime, follow the appointment's
                    // own clock rather than the machine's.
                    var triggerTime = DateTimeOffset.UtcNow.ToOffset(_currentAppointment.StartDate.Value.Offset);
                    var expectTime = _currentAppointment.StartDate.Value;
                    // A start time of 00:00 to 00:10 is moved to the next day when the trigger fires
                    // before midnight. A trigger firing
                    // just before midnight then still maps to the intended slot. Example: a 23:59
                    // run for a 00:05 appointment on day 1 yields 00:05 on day 2.
                    if (expectTime.Hour == 0 && expectTime.Minute <= 10 && triggerTime.Hour == 23)
                    {
                        //in 00:01 ~ 00:10 timer is usually not precise, we judge spot can be set to next day
                        triggerTime = new DateTimeOffset(triggerTime.Year, triggerTime.Month, triggerTime.Day, expectTime.Hour, expectTime.Minute, 0, expectTime.Offset).AddDays(1);
                    }
                    else
                    {
                        // The trigger time keeps today's date in the appointment's offset with its hour,
                        // minute and offset. The task ID, the profile names and the reported
                        // timestamp all derive from it.
                        triggerTime = new DateTimeOffset(triggerTime.Year, triggerTime.Month, triggerTime.Day, expectTime.Hour, expectTime.Minute, 0, expectTime.Offset);
                    }
                    // Both temp folders are cleaned before anything in this run writes to the
                    // upload folder, such as the log archive on failure.
                    FileHelper.CleanTempDir(FileHelper.UploadTempPath, true);
                    FileHelper.CleanTempDir(FileHelper.ReportTempPath);
                    if (_currentAppointment.Source == AppointmentSource.Cloud)
                    {
                        // The task ID joins the appointment ID, the serial number and the trigger
                        // minute in UTC. Example: a 09:30 trigger at +08:00 ends in 0130 here,
                        // while the profile names below, formatted without conversion, end in
                        // 0930.
                        _colorCenterMetaData.TaskID = $"{_currentAppointment.ID}_{_currentAppointment.SerialNumber}_{triggerTime.ToUniversalTime():yyyyMMddHHmm}";
                        _colorCenterMetaData.TriggerTime = triggerTime;
                        _colorCenterMetaData.Source = _currentAppointment.Source;
                    }
                    // This call runs through modal dialogs and possibly a calibration. The status
                    // it returns feeds the cloud task update and, through e.Result, the power
                    // action in the completion handler.
                    AppointmentResultStatus status = ExecuteLastReminder(triggerTime);
                    if (_currentAppointment.Source == AppointmentSource.Cloud)
                    {
                        // Points the upload at the temp folder cleaned above, tagged with the task
                        // ID built before the run.
                        UploadFileData fd = new UploadFileData
                        {
                            Device = _currentAppointment.SerialNumber,
                            TaskId = _colorCenterMetaData.TaskID,
                            UploadPath = FileHelper.UploadTempPath
                        };

                        // taskTimestamp is the trigger time in whole seconds narrowed to int,
                        // while timestamp is the send time in milliseconds, so the two use
                        // different units.
                        TaskUpdateData d = new TaskUpdateData
                        {
                            Device = _currentAppointment.SerialNumber,
                            appoId = _currentAppointment.ID,
                            appoTag = _currentAppointment.Tag,
                            taskTimestamp = (int)triggerTime.ToUnixTimeSeconds(),
                            timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                            result = status
                        };
                        // State 1 marks success and state 2 marks every other status, Cancelled
                        // included. Both branches build the profile name the same way: prefixed
                        // User_ when a user-mode target exists and Preset_ otherwise.
                        if (status == AppointmentResultStatus.Success)
                        {
                            d.state = 1;
                            if (_currentAppointment.UserModeTarget != null)
                                d.profileName = "User_" + triggerTime.ToString("yyyyMMddHHmm");
                            else
                                d.profileName = "Preset_" + triggerTime.ToString("yyyyMMddHHmm");
                            foreach (var item in HistoryList)
                            {
                                d.profileNameDetail.Add(item.HistoryName);
                            }
                        }
                        else
                        {
                            d.state = 2;
                            if (_currentAppointment.UserModeTarget != null)
                                d.profileName = "User_" + triggerTime.ToString("yyyyMMddHHmm");
                            else
                                d.profileName = "Preset_" + triggerTime.ToString("yyyyMMddHHmm");
                            // A log archive is added to the upload folder for failures only, not
                            // when the user cancelled.
                            if (status != AppointmentResultStatus.Cancelled)
                            {
                                SystemInfoLogger.AchieveLog(Path.Combine(FileHelper.UploadTempPath, "Log.zip"));
                            }
                        }
                        // Published only for cloud appointments, so local appointments send no
                        // task update.
                        MessageCenter.Publish(this, new TaskUpdateMessage(d, fd));
                    }
                    // Set inside the dispatcher delegate, which finishes before DoWork returns, so
                    // the completion handler sees the value.
                    e.Result = status;
                }
                else
                {
                    ExecuteReminder();
                }
            });
        }

        /// <summary>
        /// Shows the reminder for a plain reminder and, if the user accepts, asks for the
        /// Appointment page of the appointment's display. It sets no worker result.
        /// </summary>
        private void ExecuteReminder()
        {
            _logger.LogInformation("ExecuteReminder " + _appoId);
            if (_currentAppointment == null)
            {
                _logger.LogError("Can't find appointment " + _appoId);
                return;
            }

            ReminderDialog dialog = new ReminderDialog(_currentAppointment, _displayLists, MessageCenter, _logger, false);
            dialog.ShowDialog();

            if (dialog.DialogResult ?? false)
            {
                MessageCenter.Publish(this, new ZenviVelPageMessage { ModelName = _currentAppointment.ModelName, SerialNumber = _currentAppointment.SerialNumber, SetPage = ZenviVelPageMessage.PageIndex.Appointment });
            }
        }

        /// <summary>
        /// Returns the status that goes into both the task update and e.Result. A missing
        /// appointment gives AppointmentNotExist, and a display absent from _displayLists gives
        /// MonitorNotConnected. Otherwise the last-reminder dialog decides: Cancelled and unlisted
        /// results are returned unchanged, while CalibrateNow runs the calibration window and
        /// returns its result after showing a success or failure dialog.
        /// </summary>
        private AppointmentResultStatus ExecuteLastReminder(DateTimeOffset triggerTime)
        {
            _logger.LogInformation("ExecuteLastReminder " + _appoId);
            if (_currentAppointment == null)
            {
                _logger.LogError("Can't find appointment " + _appoId);
                ReminderDialog rd = new ReminderDialog(_currentAppointment, _displayLists, MessageCenter, _logger, false);
                rd.ShowDialog();

                if (rd.DialogResult ?? false)
                {
                    MessageCenter.Publish(this, new ZenviVelPageMessage { ModelName = "", SerialNumber = "", SetPage = ZenviVelPageMessage.PageIndex.Appointment });
                }
                return AppointmentResultStatus.AppointmentNotExist;
            }
            _logger.LogInformation("AppointmentData : " + JsonConvert.SerializeObject(_currentAppointment, Formatting.Indented));
            //1 Check display
            IDisplayModel displayModel = _displayLists.Find(s => s.SerialNumber.Equals(_currentAppointment.SerialNumber));
            // Null means no display in the latest display-change list has the appointment's serial
            // number, so the run ends without calibrating.
            if (displayModel == null)
            {
                _logger.LogError("Can't find display model " + _currentAppointment.SerialNumber);
                ReminderDialog reminderDialog = new ReminderDialog(_currentAppointment, _displayLists, MessageCenter, _logger, true)
                {
                    Title = Resource.string_calibration_failure,
                    PositiveText = Resource.string_launch_application,
                    NegativeText = Resource.string_ok,
                    ReminderMessage = Resource.string_display_not_connected
                };
                reminderDialog.ShowDialog();
                return AppointmentResultStatus.MonitorNotConnected;
            }

            //2 Last reminder dialog
            var nowTime = DateTimeOffset.Now;
            // Assumes StartDate has a value, which DoWork checks before calling this method.
            var localTime = nowTime.ToOffset(_currentAppointment.StartDate.Value.Offset);
            LastReminderDialog dialog = new LastReminderDialog(_currentAppointment, displayModel, MessageCenter, _logger);
            dialog.ShowDialog();

            switch (dialog.Result)
            {
                case AppointmentResultStatus.Cancelled:
                    return dialog.Result;
                case AppointmentResultStatus.CalibrateNow:
                    // The shared metadata carries the cloud task ID and trigger time into the
                    // calibration. For local appointments it is the instance left unfilled.
                    AppointmentWindow appointmentWindow = new AppointmentWindow(_currentAppointment, displayModel, MessageCenter, _logger, _colorCenterMetaData);
                    appointmentWindow.ShowDialog();
                    _errorCode = appointmentWindow.ErrorCode;

                    if (appointmentWindow.Result == AppointmentResultStatus.Success)
                    {
                        // Kept for the task update that DoWork builds after this method returns.
                        HistoryList = appointmentWindow.HistoryList;

                        ReminderDialog reminderDialog = new ReminderDialog(_currentAppointment, _displayLists, MessageCenter, _logger, true)
                        {
                            Title = Resource.string_calibration_success,
                            PositiveText = Resource.string_launch_application,
                            NegativeText = Resource.string_ok,
                            ReminderMessage = Resource.string_calibration_success_message
                        };
                        reminderDialog.ShowDialog();

                        if (reminderDialog.DialogResult ?? false)
                        {
                            MessageCenter.Publish(this, new ZenviVelPageMessage { ModelName = _currentAppointment.ModelName, SerialNumber = _currentAppointment.SerialNumber, SetPage = ZenviVelPageMessage.PageIndex.History });
                        }
                    }
                    else
                    {
                        // GetAppointmentFailureMessage returns an empty string for statuses it
                        // does not map. Those statuses fall back to the generic failure text with
                        // the calibration window's error code appended.
                        ReminderDialog failureDialog = new ReminderDialog(_currentAppointment, _displayLists, MessageCenter, _logger, true)
                        {
                            Title = Resource.string_calibration_failure,
                            PositiveText = Resource.string_launch_application,
                            NegativeText = Resource.string_ok,
                            ReminderMessage = GetAppointmentFailureMessage(appointmentWindow.Result).Equals(string.Empty) ? Resource.string_calibration_fail_message + "\n" + $"Error code: {appointmentWindow.ErrorCode}" : GetAppointmentFailureMessage(appointmentWindow.Result)
                        };
                        failureDialog.ShowDialog();
                        if (failureDialog.DialogResult ?? false)
                        {
                            MessageCenter.Publish(this, new ZenviVelPageMessage { ModelName = _currentAppointment.ModelName, SerialNumber = _currentAppointment.SerialNumber, SetPage = ZenviVelPageMessage.PageIndex.History });
                        }
                    }

                    // The calibration window's result is returned whether or not it succeeded.
                    return appointmentWindow.Result;
                default:
                    return dialog.Result;
            }
        }

        /// <summary>
        /// Stores the message's list reference as it is, replacing the previous list rather than
        /// merging into it.
        /// </summary>
        private void DisplayChangedUpdate(ProArtMessage<DisplayChangedMessage> message)
        {
            _displayLists = message.Message.CurrentList;
        }

        /// <summary>
        /// Maps a failure status to its localized message. Any status not listed, such as Success
        /// or Cancelled, gives an empty string, which the caller treats as having no specific
        /// message.
        /// </summary>
        private string GetAppointmentFailureMessage(AppointmentResultStatus status)
        {
            switch (status)
            {
                case AppointmentResultStatus.AppointmentNotExist:
                    return Resource.string_appointme_not_exist_message;
                case AppointmentResultStatus.FileError:
                    return Resource.string_file_failure_message;
                case AppointmentResultStatus.MonitorConnectionError:
                    return Resource.string_monitor_connection_failure_message;
                case AppointmentResultStatus.TargetBrightnessOverCalibratorLimit:
                    return Resource.string_preset_mode_over_spyderx;
                case AppointmentResultStatus.Conflict:
                    return Resource.string_conflict_message;
                case AppointmentResultStatus.CalibratorError:
                    return Resource.string_calibrator_failure_message;
                case AppointmentResultStatus.CloudAppointmentCheckError:
                    return Resource.string_check_appointment_failure_message;
                case AppointmentResultStatus.CalibrateError:
                    return Resource.string_calibration_fail_message;
                case AppointmentResultStatus.UnknowError:
                    return Resource.string_unknow_error;
                default:
                    return string.Empty;
            }
        }

        #region Window event

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The subscription exists only between Loaded and Unloaded. It replays the last display
            // list at once, so the work, started only after it, finds the connected displays.
            MessageCenter.Subscribe<DisplayChangedMessage>(DisplayChangedUpdate, false);
            _backgroundWorker.RunWorkerAsync();
        }

        private void Window_Closed(object? sender, EventArgs e)
        {
            // Shuts down the dispatcher that owns this window once the window has closed, ending
            // its message loop.
            Dispatcher.InvokeShutdown();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the subscription made on load, so the window stops receiving display
            // updates once it is unloaded.
            MessageCenter.Unsubscribe<DisplayChangedMessage>(DisplayChangedUpdate);
        }
        #endregion
    }
}
