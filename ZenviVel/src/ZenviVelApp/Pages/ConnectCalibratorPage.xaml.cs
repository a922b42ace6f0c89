/*
 * Lets the user pick a calibrator, load and choose one of its profiles, and move on in the
 * calibration wizard. Selecting a calibrator raises a busy overlay and starts a background load
 * that connects with no profile and returns the sensor's profile list. The completion handler
 * fills the profile list, and selecting a profile starts a second worker that applies it and whose
 * completion lowers the overlay. The load worker, the set worker and TryConnection all update
 * calibrationData.CalibratorParameter. Next connects if needed, checks target brightness against
 * the calibrator's maximum luminance, records the calibrator and navigates to the uniformity or
 * warm-up page.
 */
using ZenviVel.CalibrationSetting;
using ZenviVel.CalibrationTarget;
using ZenviVel.Calibrator;
using ZenviVel.CalibrateWindow;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ZenviVelApp.CalibrationSettings;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Application = System.Windows.Application;
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using ZenviVel.DataType;
using System.Security.Cryptography;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// ConnectCalibratorPage.xaml 的互動邏輯
    /// </summary>
    public partial class ConnectCalibratorPage : Page
    {
        /// <summary>
        /// Public view of the profiles for the selected calibrator; it is filled by the load
        /// completion handler and by FindProfileButton_Click, and cleared before each reload.
        /// </summary>
        public ObservableCollection<CalibratorProfile> CalibratorProfileList { get { return _calibratorProfileList; } }
        /// <summary>
        /// Choices for the calibrator combo box, rebuilt by UpdateCalibratorList: the embedded
        /// sensor first when the model reports one, then external sensors that need no zero
        /// calibration.
        /// </summary>
        public ObservableCollection<ICalibratorConfig> CalibraorList { get; } = new ObservableCollection<ICalibratorConfig>();

        private ICalibrationData calibrationData;
        private CalibrationControlManager controlManager;
        private ObservableCollection<CalibratorProfile> _calibratorProfileList = new ObservableCollection<CalibratorProfile>();

        private Microsoft.Extensions.Logging.ILogger logger;

        private BackgroundWorker updateProfileWorker;
        private BackgroundWorker setProfileWorker;

        /// <summary>
        /// Gate for CalibratorListComboBox_SelectionChanged: false while UpdateCalibratorList
        /// clears and refills the list, so those intermediate selection changes do not start a
        /// connection.
        /// </summary>
        private bool isInitial = false;

        /// <summary>
        /// The step index is shown on the indicator and passed on, plus one, to the next page. The
        /// two workers are wired once here and reused, so each can run only one job at a time.
        /// </summary>
        public ConnectCalibratorPage(int currentStep, ICalibrationData calibrationData, CalibrationControlManager controlManager, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            DataContext = this;
            this.calibrationData = calibrationData;
            this.controlManager = controlManager;
            this.logger = logger;

            StepIndicator.StepsSource = calibrationData.Steps;
            StepIndicator.CurrentStep = currentStep;

            updateProfileWorker = new BackgroundWorker();
            updateProfileWorker.DoWork += UpdateProfileWorker_DoWork;
            updateProfileWorker.RunWorkerCompleted += UpdateProfileWorker_RunWorkerCompleted;

            setProfileWorker = new BackgroundWorker();
            setProfileWorker.DoWork += SetProfileWorker_DoWork;
            setProfileWorker.RunWorkerCompleted += SetProfileWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Runs on the UI thread after a profile is applied, whether or not that succeeded; it only
        /// lowers the overlay raised by ProfileListComboBox_SelectionChanged and does not read the
        /// boolean result.
        /// </summary>
        private void SetProfileWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Hide dialog
            controlManager.MessageCenter.Publish<DialogFilterMessage>(this, new DialogFilterMessage(false));
        }

        /// <summary>
        /// Applies the chosen profile off the UI thread. The stored parameter's profile changes
        /// only when the sensor is connected and accepts the profile, so a failed switch leaves the
        /// previous profile recorded.
        /// </summary>
        private void SetProfileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var profile = e.Argument as CalibratorProfile;
            if (controlManager.CalibrationControl != null && controlManager.CalibrationControl.IsSensorConnected && profile != null)
            {
                bool isSetProfile = controlManager.CalibrationControl.SetCalibraotrProfile(profile);
                if (isSetProfile)
                {
                    calibrationData.CalibratorParameter.Profile = profile;
                }
                e.Result = isSetProfile;
            }
            else
            {
                e.Result = false;
            }
        }

        /// <summary>
        /// Receives null when there is no controller, no calibrator config, or the connection
        /// failed, and a list otherwise; a null result shows the failure panel and clears the combo
        /// text to a dash.
        /// </summary>
        private void UpdateProfileWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            List<CalibratorProfile>? profiles = null;
            try
            {
                // Update calibrator after get profile.
                profiles = e.Result as List<CalibratorProfile>;
                if (profiles != null)
                {
                    StackPanel_GetProfileFailed.Visibility = Visibility.Hidden;
                    foreach (var calibratorProfile in profiles)
                    {
                        _calibratorProfileList.Add(calibratorProfile);
                    }
                    // The list was cleared before the load, so this changes the selection and lets
                    // ProfileListComboBox_SelectionChanged apply the first profile, the same one
                    // the worker already stored as the default.
                    ProfileListComboBox.SelectedIndex = 0;
                }
                else
                {
                    StackPanel_GetProfileFailed.Visibility = Visibility.Visible;
                    ProfileListComboBox.Text = "-";
                }
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, "Update Profile Failed.");
                StackPanel_GetProfileFailed.Visibility = Visibility.Visible;
                ProfileListComboBox.Text = "-";
            }
            finally
            {
                // With a non-empty list the overlay stays up, because the set-profile worker
                // started by the selection change lowers it when done; it is lowered here only
                // when no profile was shown, e.g. a connected sensor that reported zero profiles.
                if (profiles == null || profiles.Count == 0)
                    controlManager.MessageCenter.Publish<DialogFilterMessage>(this, new DialogFilterMessage(false));
            }
        }

        /// <summary>
        /// Connects with no profile so the sensor can report its own profile list. On success the
        /// connect parameter becomes the shared calibration parameter and the first reported
        /// profile becomes its default. A null or non-config argument leaves the result null.
        /// </summary>
        private void UpdateProfileWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            if (e.Argument is ICalibratorConfig config)
            {
                var profiles = new List<CalibratorProfile>();

                if (controlManager.CalibrationControl == null)
                {
                    e.Result = null;
                    return;
                }

                // Try connect sensor with un-select profile name
                var parameter = new CalibratorConnectParameter()
                {
                    InstrumentType = config,
                    Profile = null
                };

                var ddcType = DisplaySupportHelper.GetCalibrationSupportType(calibrationData.ModelName);

                if (controlManager.CalibrationControl.ConnectSensor(parameter))
                {
                    profiles.AddRange(controlManager.CalibrationControl.GetCalibratorProfileList());
                    calibrationData.CalibratorParameter = parameter;
                    if (profiles.Count > 0)
                    {
                        calibrationData.CalibratorParameter.Profile = profiles[0];
                    }
                }
                else
                {
                    e.Result = null;
                    return;
                }
                e.Result = profiles;

            }
        }

        private void ConnectCalibratorPage_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateCalibratorList();
        }

        /// <summary>
        /// TryConnection returns 0 on success, -1 when there is no usable config or the connect
        /// fails, -2 when no profile is selected or the sensor rejects it, and -3 when zero
        /// calibration fails; each non-zero code picks its own error text below.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            var config = CalibratorListComboBox.SelectedItem as ICalibratorConfig;

            if (controlManager.IsConnectSensor == false)
            {
                int result = TryConnection(config);

                if (result != 0)
                {
                    MessageDialog dialog = new MessageDialog(false, controlManager.MessageCenter)
                    {
                        Title = Resource.string_error,
                        Message = Resource.string_proartv2_error_15,
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this)
                    };
                    switch (result)
                    {
                        case -1:
                            dialog.Message = Resource.string_proartv2_error_15;
                            break;
                        case -2:
                            dialog.Message = Resource.string_set_profile_failed;
                            break;
                        case -3:
                            dialog.Message = Resource.string_zero_cal_failed;
                            break;
                    }
                    dialog.ShowDialog();
                    return;
                }
            }
            else
            {
                // When the profile load already connected the sensor, only the selected profile is
                // copied into the parameter; the null-forgiving operator relies on
                // UpdateProfileWorker_DoWork having stored that parameter when it connected.
                var calibratorProfile = ProfileListComboBox.SelectedItem as CalibratorProfile;
                calibrationData.CalibratorParameter!.Profile = calibratorProfile;
            }

            // Check luminance range again
            if (!CheckBrightnessLimit(config, calibrationData))
            {
                return;
            }

            // Going forward through the journal reuses the page already built for the next step
            // and returns before LastUsedCalibrator is written, so the saved calibrator changes
            // only when a new next page is created.
            if (NavigationService.CanGoForward)
            {
                NavigationService.GoForward();
                return;
            }

            // Record the last connected sensor
            AppConfigHelper.LastUsedCalibrator = config.GetCalibratorName();

            // The uniformity setting page follows only for models that support uniformity and have
            // a non-HDR user-mode target; every other case, including a null user-mode target,
            // goes to the warm-up page.
            bool isSkipUniformityPage = DisplaySupportHelper.IsSupportUniformity(calibrationData.ModelName) && calibrationData.UserModeTarget != null && !calibrationData.UserModeTarget.IsHDR;
            if (isSkipUniformityPage)
            {
                NavigationService.Navigate(new UniformitySettingPage(StepIndicator.CurrentStep + 1, calibrationData, controlManager, logger));
            }
            else
            {
                NavigationService.Navigate(new WarmUpPage(StepIndicator.CurrentStep + 1, calibrationData, controlManager, logger));
            }
        }

        /// <summary>
        /// With no journal entry to return to, the main window is asked to show the calibration
        /// target page instead.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
                return;
            }

            var window = Window.GetWindow(this) as ZenviVelMainWindow;
            window?.GoToCalibrationTargetPage();
        }

        private void UpdateCalibratorList()
        {
            isInitial = false;
            CalibraorList.Clear();

            var embeddedType = calibrationData.SupportedEmbeddedSensor;

            // A value of zero means the model has no embedded sensor, so no embedded entry is
            // added.
            if (embeddedType != 0)
            {
                CalibraorList.Add(new EmbeddedConfig(embeddedType));
            }

            var list = ExternCalibratorHelper.GetExternalCalibrators();
            foreach (var item in list)
            {
                // Skip need zero calibration sensors
                if (item.IsNeedZeroCalibration)
                    continue;

                CalibraorList.Add((item));
            }

            foreach (var item in CalibraorList)
            {
                // Initialized select calibrator from application setting file
                if (item.GetCalibratorName() == AppConfigHelper.LastUsedCalibrator)
                {
                    isInitial = true;
                    CalibratorListComboBox.SelectedItem = item;
                    return;
                }
            }
            // isInitial is set before the selection is assigned so that the resulting
            // SelectionChanged starts the profile load; when no saved name matches, index 0 is
            // chosen, which is the embedded sensor whenever one was added.
            isInitial = true;
            CalibratorListComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Raises the busy overlay, disconnects the old sensor only when the calibrator name
        /// actually changed, updates the luminance notice and the browse button, then reloads
        /// profiles on the worker. With nothing selected the worker still runs, and its null result
        /// shows the failure panel and lowers the overlay.
        /// </summary>
        private void CalibratorListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isInitial) return;

            controlManager.MessageCenter.Publish<DialogFilterMessage>(this, new DialogFilterMessage(true, null, true));

            // Wait process finished.
            while (updateProfileWorker.IsBusy)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            var selectCalibrator = CalibratorListComboBox.SelectedItem as ICalibratorConfig;
            ICalibratorConfig? prevConfig = null;
            if (e.RemovedItems.Count > 0)
            {
                prevConfig = e.RemovedItems[0] as ICalibratorConfig;
            }
            if (selectCalibrator != null)
            {
                // Disconnect seneor
                if ( controlManager.IsConnectSensor && selectCalibrator.GetCalibratorName() != prevConfig?.GetCalibratorName())
                {
                    controlManager.CalibrationControl?.DisconnectSensor();
                }
                // Calibrators reporting under 1000 get a notice built from their name and maximum;
                // e.g. a maximum of 600 shows the notice, while 1000 hides it.
                if (selectCalibrator.GetMaxLum() < 1000)
                {
                    TextBlock_MaxiumLuminanceNotice.Visibility = Visibility.Visible;
                    TextBlock_MaxiumLuminanceNotice.Text = string.Format(Resource.string_calibrator_notices, selectCalibrator.GetCalibratorName(), selectCalibrator.GetMaxLum());
                }
                else
                {
                    TextBlock_MaxiumLuminanceNotice.Visibility = Visibility.Hidden;
                }
                FindProfileButton.IsEnabled = selectCalibrator.IsSupportProfilePath;
            }
            else
            {
                FindProfileButton.IsEnabled = false;
            }

            ProfileListComboBox.SelectedIndex = 0;
            
            // Old profiles are removed before the second wait and the new load, so the completion
            // handler appends to an empty list.
            _calibratorProfileList.Clear();

            // Wait process finished.
            while (updateProfileWorker.IsBusy)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            updateProfileWorker.RunWorkerAsync(selectCalibrator);
        }

        /// <summary>
        /// Connects with the selected calibrator and applies the selected profile. The connect
        /// parameter, now holding that profile, is stored in calibrationData only after the sensor
        /// accepts the profile. Sensors that need zero calibration get a preparation notice first,
        /// then the zero calibration, whose failure gives -3.
        /// </summary>
        private int TryConnection(ICalibratorConfig? config)
        {
            if (config == null || config is DummyConfig)
            {
                return -1;
            }

            var parameter = new CalibratorConnectParameter()
            {
                InstrumentType = config
            };

            if (controlManager.CalibrationControl != null && controlManager.CalibrationControl.ConnectSensor(parameter))
            {
                var profile = ProfileListComboBox.SelectedItem as CalibratorProfile;
                if (profile == null)
                {
                    // The device is disconnected again because the step failed.
                    controlManager.CalibrationControl.DisconnectSensor();
                    return -2;
                }

                if (!controlManager.CalibrationControl.SetCalibraotrProfile(profile))
                {
                    return -2;
                }
                parameter.Profile = profile;

                calibrationData.CalibratorParameter = parameter;

                if (config.IsNeedZeroCalibration)
                {
                    MessageDialog dialog = new MessageDialog(false, controlManager.MessageCenter)
                    {
                        Title = Resource.string_notice,
                        Message = Resource.string_prepare_zero_calibration_message,
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                    };
                    dialog.ShowDialog();
                    if (!controlManager.CalibrationControl.CalibratorZeroCalibration())
                    {
                        return -3;
                    }
                }

                return 0;
            }
            else
                return -1;

        }

        /// <summary>
        /// Returns false for a null config or when a target exceeds the calibrator's maximum
        /// luminance. A user-mode target with Limited brightness passes at once and skips the
        /// preset checks. Otherwise a user brightness of, e.g., 1200 against a maximum of 1000
        /// shows an error; accepting it lowers the target to 1000, clears its name and passes,
        /// again without checking presets.
        /// </summary>
        private bool CheckBrightnessLimit(ICalibratorConfig config, ICalibrationData data)
        {
            if (config == null)
            {
                return false;
            }
            if (data.UserModeTarget != null)
            {
                if (data.UserModeTarget.MaxBrightnessType == BrightnessType.Limited)
                {
                    return true;
                }
                if (data.UserModeTarget.Brightness > config.GetMaxLum())
                {
                    MessageDialog dialog = new MessageDialog(false, controlManager.MessageCenter)
                    {
                        Title = Resource.string_error,
                        Message = string.Format(Resource.string_over_spyderx, config.GetMaxLum()),
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this)
                    };
                    dialog.ShowDialog();
                    if (dialog.DialogResult.GetValueOrDefault())
                    {
                        data.UserModeTarget.Brightness = (int)config.GetMaxLum();
                        data.UserModeTarget.TargetName = string.Empty;
                        return true;
                    }
                    return false;
                }
            }

            // Each preset id is resolved for the model; ids with no preset are skipped, and the
            // first preset brighter than the calibrator stops the check with an error and false.
            if (data.PresetModeTarget != null)
            {
                IEnumerable<int> presetModeList = data.PresetModeTarget;
                foreach (int item in presetModeList)
                {
                    PresetModeTarget? presetModeTarget = PresetModeHelper.GetPresetModeTarget(data.ModelName, item);
                    if (presetModeTarget == null) { continue; }
                    else if(GetPresetModeBrightness(data.ModelName, presetModeTarget) > config.GetMaxLum())
                        {
                            MessageDialog dialog = new MessageDialog(false, controlManager.MessageCenter)
                            {
                                Title = Resource.string_error,
                                Message = string.Format(Resource.string_preset_mode_over_spyderx, config.GetMaxLum()),
                                ButtonType = MessageBoxButton.OK,
                                PositiveText = Resource.string_ok,
                                Owner = Window.GetWindow(this)
                            };
                            dialog.ShowDialog();
                            return false;
                        }
                }
            }

            return true;
        }

        /// <summary>
        /// A positive Brightness is used directly and a negative one counts as 100. At zero,
        /// BrightnessUI, or PWMSetting when BrightnessUI is unset, is taken as a percentage of the
        /// maximum of the EOTF's brightness range. For example BrightnessUI 50 with an SDR maximum
        /// of 400 gives 200; if both are zero the result is 0.
        /// </summary>
        private static double GetPresetModeBrightness(string modelName, PresetModeTarget target)
        {
            if (target.Brightness > 0d)
            {
                return target.Brightness;
            }
            if (target.Brightness < 0d)
            {
                return 100d;
            }

            ICalibrationSetting settings = CalibrationSettingFactory.GetCalibrationSetting(modelName);
            var BrightnessUI = 0d;
            if (target.BrightnessUI > 0)
            {
                BrightnessUI = target.BrightnessUI;
            }
            else if (target.PWMSetting > 0) 
            {
                BrightnessUI = target.PWMSetting;
            }
            switch (target.EOTF)
            {
                // PQ and HLG targets scale against the HDR brightness range, not the SDR range.
                case EOTF.PQ:
                case EOTF.HLG:
                    return BrightnessUI * settings.HDRBrightnessSettings.Max / 100d;
                case EOTF.DICOM:
                    return BrightnessUI * settings.DICOMBrightnessSettings.Max / 100d;
                default:
                    return BrightnessUI * settings.SDRBrightnessSettings.Max / 100d;
            }
        }

        /// <summary>
        /// Lets a calibrator that accepts profile files use one picked from disk. The file becomes
        /// a path-type profile named after the file, with ProfilePath set to its folder plus a
        /// trailing backslash. Selecting it then starts the set-profile worker through
        /// ProfileListComboBox_SelectionChanged.
        /// </summary>
        private void FindProfileButton_Click(object sender, RoutedEventArgs e)
        {
            var selectCalibrator = CalibratorListComboBox.SelectedItem as ICalibratorConfig;
            if (selectCalibrator != null)
            {
                if (!selectCalibrator.IsSupportProfilePath)
                {
                    logger?.LogError("Calibrator is not support external profile file.");
                    return;
                }
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = $"*.{selectCalibrator.ProfileExtensions}|*.{selectCalibrator.ProfileExtensions}";
                if (DialogResult.OK == dialog.ShowDialog())
                {
                    CalibratorProfile newProfile = new CalibratorProfile()
                    {
                        ProfileType = CalibratorProfileType.TYPE_PATH,
                        ProfileName = System.IO.Path.GetFileName(dialog.FileName),
                        ProfileChannel = 0,
                        ProfilePath = System.IO.Path.GetDirectoryName(dialog.FileName) + "\\"
                    };
                    _calibratorProfileList.Add(newProfile);
                    ProfileListComboBox.SelectedItem = newProfile;
                }
            }
        }

        /// <summary>
        /// Reloads profiles for the current calibrator without disconnecting it; the overlay is
        /// lowered by the same completion chain as a calibrator change.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            controlManager.MessageCenter.Publish<DialogFilterMessage>(this, new DialogFilterMessage(true, null, true));

            var selectCalibrator = CalibratorListComboBox.SelectedItem as ICalibratorConfig;
            if (selectCalibrator != null)
            {
                FindProfileButton.IsEnabled = selectCalibrator.IsSupportProfilePath;
            }
            else
            {
                FindProfileButton.IsEnabled = false;
            }

            // Like the selection handler, this waits for a running load, because
            // RunWorkerAsync throws if the worker is still busy.
            while (updateProfileWorker.IsBusy)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            _calibratorProfileList.Clear();

            updateProfileWorker.RunWorkerAsync(selectCalibrator);
        }

        /// <summary>
        /// A null selection, such as after the list is cleared, returns before the overlay is
        /// raised. The wait comes first because RunWorkerAsync throws on a busy worker, and only
        /// one profile is applied at a time.
        /// </summary>
        private void ProfileListComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var selectProfile = ProfileListComboBox.SelectedItem as CalibratorProfile;
            if (selectProfile == null)
            {
                return;
            }

            // Wait process finished.
            while (setProfileWorker.IsBusy)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            controlManager.MessageCenter.Publish<DialogFilterMessage>(this, new DialogFilterMessage(true, null, true));

            setProfileWorker.RunWorkerAsync(selectProfile);
        }
    }
}
