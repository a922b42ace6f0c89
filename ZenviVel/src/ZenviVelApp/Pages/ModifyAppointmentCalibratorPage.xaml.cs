/*
 * Drives the calibrator step of the appointment-editing flow. On load, a background worker builds
 * the calibrator choices for the appointment's display model and connects the monitor. The saved
 * calibrator is then reselected. Each calibrator selection or refresh runs a second worker that
 * builds the profile list, and a request made while that worker is busy is queued as one more run.
 * The shared AppointmentFlowData carries the saved choices in and the edited ones on to the date
 * page. The hosting ModifyAppointmentDialog shows its loading filter while work runs, and
 * unloading the page disconnects the sensor and monitor and releases the control manager's
 * resources.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Calibrator;
using ZenviVel.CustomComponent;
using ZenviVel.Dialogs;
using ZenviVel.Models;
using ZenviVel.ZenviVelCore;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// ModifyAppointmentCalibratorPage.xaml 的互動邏輯
    /// </summary>
    public partial class ModifyAppointmentCalibratorPage : Page
    {
        /// <summary>
        /// Shared with the other steps: its AppointmentData is read to restore earlier choices and
        /// is written in NextButton_Click before it is passed to the next page.
        /// </summary>
        private AppointmentFlowData appointmentFlowData;
        /// <summary>
        /// CalibrationControl may be null, so every use goes through ?. except the profile list
        /// read, which only runs after ConnectSensor returned true.
        /// </summary>
        private CalibrationControlManager controlManager;
        /// <summary>
        /// Exposes the backing list below for binding, since DataContext is the page itself;
        /// FindProfileButton_Click appends file-based profiles to it.
        /// </summary>
        public ObservableCollection<CalibratorProfile> CalibratorProfileList { get => this._calibratorProfileList; }

        /// <summary>
        /// Rebuilt on the UI thread by UpdateCalibratorList and searched by name in
        /// SyncAppoinemntData.
        /// </summary>
        public ObservableCollection<ICalibratorConfig> CalibratorList { get; } = new ObservableCollection<ICalibratorConfig>();
        private ObservableCollection<CalibratorProfile> _calibratorProfileList = new ObservableCollection<CalibratorProfile>();

        private bool IsNeedSync = true;
        /// <summary>
        /// Set true when the calibrator list is rebuilt. The next profile load that returns a
        /// result consumes it, restoring the saved profile instead of picking index 0.
        /// </summary>
        private bool isInit = false;
        private BackgroundWorker initWorker;
        private BackgroundWorker updateProfileWorker;
        /// <summary>
        /// Several requests made during one busy period collapse into a single restart, which reads
        /// the selection as it is when the running load ends.
        /// </summary>
        private bool isProfileReloadPending = false;
        private Microsoft.Extensions.Logging.ILogger logger;

        public ModifyAppointmentCalibratorPage(int currentStep, AppointmentFlowData data, CalibrationControlManager controlManager, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            this.DataContext = this;
            this.appointmentFlowData = data;
            this.controlManager = controlManager;
            this.logger = logger;

            this.StepIndicator.StepsSource = data.AppointmentSteps;
            this.StepIndicator.CurrentStep = currentStep;

            initWorker = new BackgroundWorker();
            initWorker.DoWork += InitWorker_DoWork;
            initWorker.RunWorkerCompleted += InitWorker_RunWorkerCompleted;

            updateProfileWorker = new BackgroundWorker();
            updateProfileWorker.DoWork += UpdateProfileWorker_DoWork;
            updateProfileWorker.RunWorkerCompleted += UpdateProfileWorker_RunWorkerCompleted;
        }

        private void UpdateProfileWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            // The method returns before the try block, so its finally does not run and the loading
            // filter stays up for the restarted load.
            if (isProfileReloadPending)
            {
                isProfileReloadPending = false;
                // A discarded load that returned profiles was the first load after init, so the
                // queued reload for the newer selection picks index 0 like any later load.
                if (e.Error == null && e.Result is AppointmentConnectCalibratorPage.UpdateProfileResult)
                    isInit = false;
                _calibratorProfileList.Clear();
                updateProfileWorker.RunWorkerAsync(CalibratorListComboBox.SelectedItem as ICalibratorConfig);
                return;
            }
            try
            {
                // Reading e.Result rethrows a DoWork exception wrapped in
                // TargetInvocationException, so a failed load ends in the catch below. A null
                // result, from no calibrator being selected, adds nothing.
                if (e.Result is AppointmentConnectCalibratorPage.UpdateProfileResult result)
                {
                    // A failure can still come with fallback profiles, for example a "Default"
                    // entry for an external calibrator without auto support, so the failure panel
                    // and a filled list may show together.
                    if (result.IsUpdateSuccess)
                    {
                        StackPanel_GetProfileFailed.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        StackPanel_GetProfileFailed.Visibility = Visibility.Visible;
                    }
                    foreach (CalibratorProfile item in result.Profiles)
                    {
                        _calibratorProfileList.Add(item);
                    }

                    if (isInit)
                    {
                        isInit = false;
                        // When the saved profile is not among the loaded ones, no profile is
                        // selected here.
                        if (_calibratorProfileList.Contains(appointmentFlowData.AppointmentData.CalibratorProfile))
                        {
                            ProfileListComboBox.SelectedItem = appointmentFlowData.AppointmentData.CalibratorProfile;
                        }
                    }
                    else
                    {
                        ProfileListComboBox.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Update Profile Failed.");
                StackPanel_GetProfileFailed.Visibility = Visibility.Visible;
                ProfileListComboBox.Text = "-";
            }
            finally
            {
                (Window.GetWindow(this) as ModifyAppointmentDialog)?.ShowLoadingFilter(false);
            }
        }

        /// <summary>
        /// Runs on a worker thread and only builds a result. The collection and controls are
        /// changed in the completion handler on the UI thread.
        /// </summary>
        private void UpdateProfileWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            AppointmentConnectCalibratorPage.UpdateProfileResult result = new AppointmentConnectCalibratorPage.UpdateProfileResult();
            // With no calibrator selected, e.Result stays null.
            if (e.Argument is ICalibratorConfig calibratorConfig)
            {
                CalibratorConnectParameter connectParameter = new CalibratorConnectParameter
                {
                    InstrumentType = calibratorConfig,
                    Profile = null,
                };
                // Only these two model support types ask the sensor for its profiles. Other models
                // get at most a single fallback entry.
                var controlType = DisplaySupportHelper.GetCalibrationSupportType(appointmentFlowData.AppointmentData.ModelName);
                if (controlType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PASupportDDC || controlType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PANonSupportDDC)
                {
                    // ConnectSensor is tried only when the calibrator supports profiles. A null
                    // control or a failed connect falls through to the fallback below.
                    if (calibratorConfig.IsSupportProfiles && controlManager.CalibrationControl?.ConnectSensor(connectParameter) == true)
                    {
                        result.IsUpdateSuccess = true;
                        result.Profiles.AddRange(controlManager.CalibrationControl.GetCalibratorProfileList());
                    }
                    else
                    {
                        // An embedded calibrator counts as success even without sensor profiles,
                        // so the failure panel stays hidden for it.
                        if (calibratorConfig is EmbeddedConfig)
                        {
                            result.IsUpdateSuccess = true;
                        }
                        // The fallback is one TYPE_AUTO entry on channel 0, named "Auto" or
                        // "Default" by auto-profile support.
                        if (calibratorConfig.IsSupportProfileAuto)
                            result.Profiles.Add(new CalibratorProfile { ProfileName = "Auto", ProfileType = CalibratorProfileType.TYPE_AUTO, ProfileChannel = 0 });
                        else
                            result.Profiles.Add(new CalibratorProfile { ProfileName = "Default", ProfileType = CalibratorProfileType.TYPE_AUTO, ProfileChannel = 0 });
                    }
                }
                else
                {
                    // Traced: embedded gives success and an empty list. External with auto support
                    // gives failure and an empty list. External without it gives failure and one
                    // "Default" entry.
                    if (calibratorConfig is EmbeddedConfig)
                    {
                        result.IsUpdateSuccess = true;
                    }
                    else
                    {
                        result.IsUpdateSuccess = false;
                        if (!calibratorConfig.IsSupportProfileAuto)
                            result.Profiles.Add(new CalibratorProfile { ProfileName = "Default", ProfileType = CalibratorProfileType.TYPE_AUTO, ProfileChannel = 0 });
                    }
                }

                e.Result = result;
            }
        }

        private void InitWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            ModifyAppointmentDialog? dialog = Window.GetWindow(this) as ModifyAppointmentDialog;
            // The sync is queued through the dispatcher, so it runs after the filter is hidden
            // below. The calibrator it selects shows the filter again for the profile load.
            if (e.Error == null && e.Result as bool? == true)
            {
                SyncAppoinemntData();
            }
            dialog?.ShowLoadingFilter(false);

        }

        /// <summary>
        /// Runs off the UI thread. UpdateCalibratorList only queues its work, and the sync in the
        /// completion handler is queued on the same dispatcher later.
        /// </summary>
        private void InitWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            var appointmentData = appointmentFlowData.AppointmentData;
            UpdateCalibratorList();

            // The connect outcome is not checked, so init reports true unless an exception is
            // thrown.
            controlManager.CalibrationControl?.ConnectMonitor(appointmentData.ModelName, appointmentData.SerialNumber, true);
            e.Result = true;
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // A calibrator or profile overwrites the saved one only when one is selected. The
            // backup flag is always written.
            if (CalibratorListComboBox.SelectedItem is ICalibratorConfig config)
            {
                appointmentFlowData.AppointmentData.CalibratorName = config.GetCalibratorName();
            }

            if (ProfileListComboBox.SelectedItem is CalibratorProfile profile)
            {
                appointmentFlowData.AppointmentData.CalibratorProfile = profile;
            }
            appointmentFlowData.AppointmentData.UseEmbeddedCalibratorBackup = ReplaceCalibratorCheckBox.IsChecked == true;
            // Navigating away unloads this page, and Page_Unloaded then disconnects the sensor and
            // monitor.
            this.NavigationService.Navigate(new ModifyAppointmentSettingDatePage(StepIndicator.CurrentStep + 1, appointmentFlowData, logger));
        }

        private void CalibratorListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModifyAppointmentDialog? dialog = Window.GetWindow(this) as ModifyAppointmentDialog;
            dialog?.ShowLoadingFilter(true);

            if (CalibratorListComboBox.SelectedItem is ICalibratorConfig config)
            {
                FindProfileButton.IsEnabled = config.IsSupportProfilePath;
            }
            else
                FindProfileButton.IsEnabled = false;

            // The backup checkbox is managed only for models with an embedded sensor. It is hidden
            // while the embedded calibrator itself is selected and shown for external ones.
            if (DisplaySupportHelper.GetEmbeddedSensorSupport(appointmentFlowData.AppointmentData.ModelName) != DisplaySupportHelper.EmbeddedSensorPosition.NotSupport)
            {
                if (CalibratorListComboBox.SelectedItem is EmbeddedConfig)
                {
                    ReplaceCalibratorCheckBox.Visibility = Visibility.Hidden;
                }
                else
                {
                    ReplaceCalibratorCheckBox.Visibility = Visibility.Visible;
                }
            }

            // The selection and list are reset first, so a previous calibrator's profiles never
            // stay in view during the new load.
            ProfileListComboBox.SelectedIndex = 0;
            _calibratorProfileList.Clear();
            // While a reload is running, another one is queued to start when it ends, because
            // RunWorkerAsync throws while the worker is busy.
            if (updateProfileWorker.IsBusy)
            {
                isProfileReloadPending = true;
                return;
            }
            updateProfileWorker.RunWorkerAsync(CalibratorListComboBox.SelectedItem as ICalibratorConfig);
        }

        private void UpdateCalibratorList()
        {
            // Queued on the dispatcher because the caller, InitWorker_DoWork, runs off the UI
            // thread and the collection and checkbox belong to the UI.
            Dispatcher.BeginInvoke(() =>
            {
                isInit = true;

                CalibratorList.Clear();
                if (DisplaySupportHelper.GetEmbeddedSensorSupport(appointmentFlowData.AppointmentData.ModelName) != DisplaySupportHelper.EmbeddedSensorPosition.NotSupport)
                {
                    ReplaceCalibratorCheckBox.Visibility = Visibility.Visible;
                    // The embedded entry is added first, so index 0 in SyncAppoinemntData picks it
                    // when no saved name matches.
                    CalibratorList.Add(new EmbeddedConfig(8));
                }
                foreach (var calibrator in ExternCalibratorHelper.GetExternalCalibrators())
                {
                    // External calibrators that need zero calibration are not offered on this
                    // page.
                    if (!calibrator.IsNeedZeroCalibration)
                        CalibratorList.Add(calibrator);
                }
            });
        }


        private void SyncAppoinemntData()
        {
            Dispatcher.BeginInvoke(() =>
            {
                ReplaceCalibratorCheckBox.IsChecked = appointmentFlowData.AppointmentData.UseEmbeddedCalibratorBackup;

                // Matches on GetCalibratorName, the same value NextButton_Click stores. A saved
                // calibrator that is no longer listed falls back to index 0.
                var targetCalibrator = CalibratorList.FirstOrDefault(a => a.GetCalibratorName().Equals(appointmentFlowData.AppointmentData.CalibratorName));
                if (targetCalibrator != null)
                {
                    CalibratorListComboBox.SelectedItem = targetCalibrator;
                    IsNeedSync = true;
                }
                else
                    CalibratorListComboBox.SelectedIndex = 0;
            });

        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ModifyAppointmentDialog? dialog = Window.GetWindow(this) as ModifyAppointmentDialog;
            dialog?.ShowLoadingFilter(true);

            // InitWorker_RunWorkerCompleted hides the filter shown here.
            initWorker.RunWorkerAsync();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            logger.LogInformation("ModifyAppointmentCalibratorPage Unloaded");
            // The monitor connected during init and the sensor connected by profile loads are both
            // dropped here, so a later Loaded connects again.
            controlManager.CalibrationControl?.DisconnectSensor();
            controlManager.CalibrationControl?.DisconnectMonitor();
            controlManager.ReleaseResource();
        }

        private void FindProfileButton_Click(object sender, RoutedEventArgs e)
        {
            if (CalibratorListComboBox.SelectedItem is ICalibratorConfig calibrator)
            {
                if (!calibrator.IsSupportProfilePath)
                {
                    logger.LogError("Calibrator is not support external profile file.");
                    return;
                }

                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                // With ProfileExtensions "abc" the filter is "*.abc|*.abc", one entry whose label
                // and pattern are the same.
                dialog.Filter = $"*.{calibrator.ProfileExtensions}|*.{calibrator.ProfileExtensions}";
                if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
                {
                    // For C:\p\f.abc this gives name "f.abc" and path "C:\p\", the directory with
                    // a trailing backslash, kept apart from the name.
                    CalibratorProfile profile = new CalibratorProfile
                    {
                        ProfileType = CalibratorProfileType.TYPE_PATH,
                        ProfileName = System.IO.Path.GetFileName(dialog.FileName),
                        ProfileChannel = 0,
                        ProfilePath = System.IO.Path.GetDirectoryName(dialog.FileName) + @"\"
                    };
                    _calibratorProfileList.Add(profile);
                    ProfileListComboBox.SelectedItem = profile;
                }
            }
        }

        /// <summary>
        /// Like selection change, a click while a reload runs queues another reload for when it
        /// ends.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            ModifyAppointmentDialog? dialog = Window.GetWindow(this) as ModifyAppointmentDialog;
            dialog?.ShowLoadingFilter(true);

            if (CalibratorListComboBox.SelectedItem is ICalibratorConfig config)
            {
                FindProfileButton.IsEnabled = config.IsSupportProfilePath;
            }
            else
                FindProfileButton.IsEnabled = false;

            // Unlike a calibrator selection change, a refresh leaves the backup checkbox
            // visibility as it is.
            ProfileListComboBox.SelectedIndex = 0;
            _calibratorProfileList.Clear();
            if (updateProfileWorker.IsBusy)
            {
                isProfileReloadPending = true;
                return;
            }
            updateProfileWorker.RunWorkerAsync(CalibratorListComboBox.SelectedItem as ICalibratorConfig);
        }
    }
}
