/*
 * Lets the user pick a calibrator and a calibrator profile for an appointment, then moves on to
 * the date-setting step. Loading the page fills the calibrator list and restores the last used
 * calibrator. Each selection change or refresh clears the profile list and runs a background
 * worker that builds the profiles, sometimes by connecting to the sensor. The completion handler
 * then fills the profile combo box and shows or hides the failure notice. A DialogFilterMessage is
 * published before each load and another after it; the Next button writes the choices into the
 * shared AppointmentFlowData and checks target brightness against the calibrator's maximum before
 * navigating.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Appointment;
using ZenviVel.Calibrator;
using ZenviVel.CalibrationSetting;
using ZenviVel.CalibrationTarget;
using ZenviVel.CustomComponent;
using ZenviVel.DataType;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.Models;
using ZenviVel.MessageBroker;
using ZenviVel.ZenviVelApp.CalibrationSettings;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// AppointmentConnectCalibratorPage.xaml 的互動邏輯
    /// </summary>
    public partial class AppointmentConnectCalibratorPage : Page
    {
        /// <summary>
        /// Carries the worker's outcome from DoWork to RunWorkerCompleted; IsUpdateSuccess only
        /// controls the failure notice, and Profiles is copied into the bound list.
        /// </summary>
        internal class UpdateProfileResult
        {
            public bool IsUpdateSuccess { get; set; } = false;
            public List<CalibratorProfile> Profiles { get; set; } = new List<CalibratorProfile>();
        }

        /// <summary>
        /// Exposes the private collection for binding; the instance is never replaced, only cleared
        /// and refilled, so bindings made once stay valid.
        /// </summary>
        public ObservableCollection<CalibratorProfile> CalibratorProfileList
        {
            get => calibratorProfileList;
        }
        /// <summary>
        /// Rebuilt from scratch by UpdateCalibratorList every time the page loads.
        /// </summary>
        public ObservableCollection<ICalibratorConfig> CalibratorList { get; } = new ObservableCollection<ICalibratorConfig>();

        private ObservableCollection<CalibratorProfile> calibratorProfileList = new ObservableCollection<CalibratorProfile>();
        private AppointmentFlowData appointmentFlowData;
        private ILogger logger;
        private IProArtMessageCenter messageCenter;
        private CalibrationControlManager controlManager;

        /// <summary>
        /// A single worker is reused for every profile load, so a new run can only start once the
        /// previous one is no longer busy.
        /// </summary>
        private BackgroundWorker updateProfileWorker;

        /// <summary>
        /// currentStep is the index shown by the step indicator; the next page is created with
        /// currentStep + 1.
        /// </summary>
        public AppointmentConnectCalibratorPage(int currentStep, AppointmentFlowData appointmentFlowData, CalibrationControlManager controlManager, IProArtMessageCenter messageCenter, ILogger logger)
        {
            InitializeComponent();
            // Bindings in the XAML to CalibratorList and CalibratorProfileList resolve against the
            // page itself.
            DataContext = this;

            this.appointmentFlowData = appointmentFlowData;
            this.logger = logger;
            this.messageCenter = messageCenter;
            this.controlManager = controlManager;
            StepIndicator.StepsSource = appointmentFlowData.AppointmentSteps;
            StepIndicator.CurrentStep = currentStep;
            // Handlers are attached once here; runs are started later by the selection and refresh
            // handlers.
            updateProfileWorker = new BackgroundWorker();
            updateProfileWorker.DoWork += UpdateProfileWorker_DoWork;
            updateProfileWorker.RunWorkerCompleted += UpdateProfileWorker_RunWorkerCompleted;

            // Sends the same kind of message that the completion handler sends once a profile load
            // ends.
            messageCenter.Publish(this, new DialogFilterMessage(false, "", false));
        }

        /// <summary>
        /// Runs on the UI thread, so it can touch controls. If DoWork threw, reading e.Result
        /// rethrows that error and it lands in the catch block. If the worker got no calibrator
        /// config, Result is null and only the final message is published.
        /// </summary>
        private void UpdateProfileWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Result is UpdateProfileResult result)
                {
                    if (result.IsUpdateSuccess)
                    {
                        StackPanel_GetProfileFailed.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        StackPanel_GetProfileFailed.Visibility = Visibility.Visible;
                    }

                    // The list was cleared before the run started, so after this it holds only
                    // this run's profiles.
                    foreach (var profile in result.Profiles)
                    {
                        calibratorProfileList.Add(profile);
                    }

                    ProfileListComboBox.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Update Profile Failed.");
                StackPanel_GetProfileFailed.Visibility = Visibility.Visible;
                ProfileListComboBox.Text = "-";
            }
            // Published on every path, including after an exception, so the message sent when the
            // load started is always followed by this one.
            controlManager.MessageCenter.Publish(this, new DialogFilterMessage(false, null, default));
        }

        /// <summary>
        /// Runs on a worker thread, so it reads only flow data and the control manager and touches
        /// no controls. Result is set only when the argument is a calibrator config.
        /// </summary>
        private void UpdateProfileWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            UpdateProfileResult result = new UpdateProfileResult();

            if (e.Argument is ICalibratorConfig config)
            {
                CalibratorConnectParameter connectParameter = new CalibratorConnectParameter()
                {
                    InstrumentType = config,
                    Profile = null
                };
                // Profiles are only queried from the sensor for the two PA support types; every
                // other model gets a fixed list without connecting.
                var SupportType = DisplaySupportHelper.GetCalibrationSupportType(appointmentFlowData.AppointmentData.ModelName);
                if (SupportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PASupportDDC || SupportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PANonSupportDDC)
                {
                    // ConnectSensor is tried only when the config supports profiles; a missing
                    // CalibrationControl counts as a failed connection and leads to the fallback
                    // branch.
                    if (config.IsSupportProfiles && (controlManager.CalibrationControl?.ConnectSensor(connectParameter) ?? false))
                    {
                        result.IsUpdateSuccess = true;
                        result.Profiles.AddRange(controlManager.CalibrationControl.GetCalibratorProfileList());
                    }
                    else
                    {
                        // An embedded sensor counts as a success even when no connection was made,
                        // so no failure notice is shown. For example, an external sensor with
                        // IsSupportProfiles false and IsSupportProfileAuto true gives
                        // IsUpdateSuccess false and a single "Auto" profile.
                        if (config is EmbeddedConfig)
                        {
                            result.IsUpdateSuccess = true;

                        }
                        if (config.IsSupportProfileAuto)
                        {
                            // Both fallback profiles use TYPE_AUTO on channel 0; only the
                            // displayed name differs.
                            result.Profiles.Add(new CalibratorProfile { ProfileName = "Auto", ProfileType = CalibratorProfileType.TYPE_AUTO, ProfileChannel = 0 });
                        }
                        else
                        {
                            result.Profiles.Add(new CalibratorProfile { ProfileName = "Default", ProfileType = CalibratorProfileType.TYPE_AUTO, ProfileChannel = 0 });
                        }

                    }
                }
                else
                {
                    // An embedded sensor on these models counts as a success with an empty profile
                    // list.
                    if (config is EmbeddedConfig)
                    {
                        result.IsUpdateSuccess = true;
                    }
                    else
                    {
                        // External sensors on the other models are reported as failed, which
                        // shows the failure notice, and the profile list stays empty when the
                        // sensor supports auto profiles.
                        result.IsUpdateSuccess = false;
                        if (!config.IsSupportProfileAuto)
                        {
                            result.Profiles.Add(new CalibratorProfile { ProfileName = "Default", ProfileType = CalibratorProfileType.TYPE_AUTO, ProfileChannel = 0 });
                        }
                    }
                }

                e.Result = result;
            }
        }

        /// <summary>
        /// Calibrator name, profile and backup flag are written to AppointmentData before the
        /// brightness check, so they stay written even when the check keeps the user on this page.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            var config = CalibratorListComboBox.SelectedItem as ICalibratorConfig;
            if (config != null)
            {
                appointmentFlowData.AppointmentData.CalibratorName = config.GetCalibratorName();
            }
            if (ProfileListComboBox.SelectedItem is CalibratorProfile profile)
            {
                appointmentFlowData.AppointmentData.CalibratorProfile = profile;
            }
            // The backup checkbox is stored only for models with an embedded sensor; for other
            // models the existing value is left as it is.
            if (DisplaySupportHelper.GetEmbeddedSensorSupport(appointmentFlowData.AppointmentData.ModelName) != DisplaySupportHelper.EmbeddedSensorPosition.NotSupport)
            {
                appointmentFlowData.AppointmentData.UseEmbeddedCalibratorBackup = ReplaceCalibratorCheckBox.IsChecked.GetValueOrDefault();
            }

            // With no calibrator selected, CheckBrightnessLimit returns false, so Next does
            // nothing.
            if (!CheckBrightnessLimit(config, appointmentFlowData.AppointmentData))
            {
                return;
            }

            // If a later page is already in the forward history, it is reused with its state
            // instead of building a new date page.
            if (NavigationService.CanGoForward)
            {
                NavigationService.GoForward();
            }
            else
            {
                NavigationService.Navigate(new AppointmentSettingDatePage(StepIndicator.CurrentStep + 1, appointmentFlowData, logger));
            }
        }

        /// <summary>
        /// Going back relies on the hosting window being a ZenviVelMainWindow, which routes to the
        /// calibration target page instead of using the navigation history.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            (Window.GetWindow(this) as ZenviVelMainWindow)!.GoToCalibrationTargetPage();
        }

        /// <summary>
        /// Puts the embedded sensor first when the model has one, then adds the external
        /// calibrators. Selecting an item here raises SelectionChanged, which is how the first
        /// profile load starts.
        /// </summary>
        private void UpdateCalibratorList()
        {
            CalibratorList.Clear();
            if (DisplaySupportHelper.GetEmbeddedSensorSupport(appointmentFlowData.AppointmentData.ModelName) != DisplaySupportHelper.EmbeddedSensorPosition.NotSupport)
            {
                ReplaceCalibratorCheckBox.Visibility = Visibility.Visible;
                // A SupportedEmbeddedSensor of 0 means no value was reported, and the fixed
                // fallback value is used instead.
                if (appointmentFlowData.SupportedEmbeddedSensor != 0)
                {
                    CalibratorList.Add(new EmbeddedConfig(appointmentFlowData.SupportedEmbeddedSensor));
                }
                else
                {
                    CalibratorList.Add(new EmbeddedConfig(8));
                }
            }
            foreach (var calibrator in ExternCalibratorHelper.GetExternalCalibrators())
            {
                // Calibrators that need zero calibration are never offered here.
                if (!calibrator.IsNeedZeroCalibration)
                    CalibratorList.Add(calibrator);
            }
            
            if (!string.IsNullOrEmpty(Utilities.AppConfigHelper.LastUsedCalibrator))
            {
                try
                {
                    // Matches by calibrator name; First throws InvalidOperationException when
                    // nothing matches, and the catch falls back to the first entry.
                    var tmp = CalibratorList.First(x => x.GetCalibratorName().Equals(Utilities.AppConfigHelper.LastUsedCalibrator));
                    CalibratorListComboBox.SelectedItem = tmp;
                }
                catch (InvalidOperationException ie)
                {
                    logger.LogError(ie, "Used Calibrator is not in list, select first as default.");
                    CalibratorListComboBox.SelectedIndex = 0;
                }
            }
            else
            {
                CalibratorListComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Publishes a message before the load that the completion handler answers once the worker
        /// finishes.
        /// </summary>
        private void CalibratorListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            controlManager.MessageCenter.Publish(this, new DialogFilterMessage(true, null, true));
            var config = CalibratorListComboBox.SelectedItem as ICalibratorConfig;
            if (config != null)
            {
                // Only calibrators that accept an external profile file enable the browse button.
                FindProfileButton.IsEnabled = config.IsSupportProfilePath;
            }
            else
            {
                FindProfileButton.IsEnabled = false;
            }
            // The backup checkbox is hidden while the embedded sensor itself is chosen and shown
            // for any external one.
            if (DisplaySupportHelper.GetEmbeddedSensorSupport(appointmentFlowData.AppointmentData.ModelName) != DisplaySupportHelper.EmbeddedSensorPosition.NotSupport)
            {
                if (config is EmbeddedConfig)
                {
                    ReplaceCalibratorCheckBox.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ReplaceCalibratorCheckBox.Visibility = Visibility.Visible;
                }
            }
            // A running load is waited for first, because RunWorkerAsync throws while the worker
            // is still busy.
            while (updateProfileWorker.IsBusy)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            // The selection is reset and the list cleared before the run, so the completion
            // handler builds the list from empty.
            ProfileListComboBox.SelectedIndex = 0;
            calibratorProfileList.Clear();
            // config may be null here; DoWork then leaves Result unset.
            updateProfileWorker.RunWorkerAsync(config);
        }

        private bool TryConnection(ICalibratorConfig config)
        {
            if (config == null || config is DummyConfig) return false;
            return false;
        }

        /// <summary>
        /// Returns true when navigation may go on. A user target of type Limited returns true at
        /// once, which also skips the preset-mode checks below.
        /// </summary>
        private bool CheckBrightnessLimit(ICalibratorConfig config, AppointmentData data)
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

                // Example: a target of 600 with GetMaxLum 400 shows the dialog; confirming sets
                // the target to 400 and clears its name, and dismissing it blocks navigation.
                if (data.UserModeTarget.Brightness > config.GetMaxLum())
                {
                    var dialog = new MessageDialog(false, messageCenter)
                    {
                        Title = Resource.string_error,
                        Message = string.Format(Resource.string_over_spyderx, config.GetMaxLum()),
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this),
                    };
                    dialog.ShowDialog();
                    // A dialog closed without a result counts as a refusal.
                    if (dialog.DialogResult.GetValueOrDefault())
                    {
                        // The cast drops any fraction, so a maximum of 400.7 becomes 400.
                        data.UserModeTarget.Brightness = (int)config.GetMaxLum();
                        data.UserModeTarget.TargetName = string.Empty;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            // Preset indices that resolve to no target are skipped. The first preset above the
            // limit shows an error and blocks navigation, with no option to clamp it.
            if (data.PresetModeTargets != null)
            {
                foreach (var presetmodeIndex in data.PresetModeTargets)
                {
                    var target = PresetModeHelper.GetPresetModeTarget(data.ModelName, presetmodeIndex);
                    if (target == null)
                    {
                        continue;
                    }
                    if (GetPresetModeBrightness(data.ModelName, target) > config.GetMaxLum())
                    {
                        var dialog = new MessageDialog(false, messageCenter)
                        {
                            Title = Resource.string_error,
                            Message = string.Format(Resource.string_preset_mode_over_spyderx, config.GetMaxLum()),
                            ButtonType = MessageBoxButton.OK,
                            PositiveText = Resource.string_ok,
                            Owner = Window.GetWindow(this),
                        };
                        dialog.ShowDialog();
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// An explicit Brightness wins. Otherwise BrightnessUI, or else PWMSetting, is treated as a
        /// percentage of the model's maximum for the target's EOTF. Example: BrightnessUI 50 with
        /// PQ and an HDR maximum of 1000 gives 500. When all three are 0 the result is 0, which
        /// never exceeds a limit.
        /// </summary>
        private double GetPresetModeBrightness(string modelName, PresetModeTarget target)
        {
            if (target.Brightness > 0)
            {
                return target.Brightness;
            }
            ICalibrationSetting calibrationSetting = CalibrationSettingFactory.GetCalibrationSetting(modelName);
            double compValue = 0;
            if (target.BrightnessUI > 0)
            {
                compValue = target.BrightnessUI;
            }
            else if (target.PWMSetting > 0)
            {
                compValue = target.PWMSetting;
            }
            switch (target.EOTF)
            {
                case EOTF.PQ:
                case EOTF.HLG:
                    return compValue * calibrationSetting.HDRBrightnessSettings.Max / 100;
                case EOTF.DICOM:
                    return compValue * calibrationSetting.DICOMBrightnessSettings.Max / 100;
                default:
                    return compValue * calibrationSetting.SDRBrightnessSettings.Max / 100;
            }
        }

        /// <summary>
        /// Runs on every load of the page, including a return from a later step, so the list and
        /// the last-used selection are rebuilt each time.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateCalibratorList();
        }

        /// <summary>
        /// Disconnects the sensor, then the monitor, and only then releases the manager's
        /// resources; the null checks cover a manager with no CalibrationControl.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            logger?.LogInformation("AppointmentConnectCalibrator Page Unloaded");
            controlManager.CalibrationControl?.DisconnectSensor();
            controlManager.CalibrationControl?.DisconnectMonitor();
            controlManager.ReleaseResource();
        }

        /// <summary>
        /// Adds a profile picked from disk to the current list and selects it. The entry is lost on
        /// the next selection change or refresh, because both clear the list.
        /// </summary>
        private void FindProfileButton_Click(object sender, RoutedEventArgs e)
        {
            if (CalibratorListComboBox.SelectedItem is ICalibratorConfig config)
            {
                if (!config.IsSupportProfilePath)
                {
                    logger.LogError("Calibrator is not support external profile file.");
                    return;
                }
                var fileDialog = new System.Windows.Forms.OpenFileDialog();
                // Builds a filter from the config's extension, so an extension "ext" gives
                // "*.ext|*.ext".
                fileDialog.Filter = string.Format("*.{0}|*.{0}", config.ProfileExtensions);
                if (System.Windows.Forms.DialogResult.OK == fileDialog.ShowDialog())
                {
                    CalibratorProfile profile = new CalibratorProfile()
                    {
                        ProfileType = CalibratorProfileType.TYPE_PATH,
                        ProfileName = System.IO.Path.GetFileName(fileDialog.FileName),
                        ProfileChannel = 0,
                        ProfilePath = System.IO.Path.GetDirectoryName(fileDialog.FileName) + "\\"
                    };
                    calibratorProfileList.Add(profile);
                    ProfileListComboBox.SelectedItem = profile;
                }
            }
        }

        /// <summary>
        /// Repeats the selection handler's reload for the same calibrator, without changing the
        /// backup checkbox.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            controlManager.MessageCenter.Publish(this, new DialogFilterMessage(true, null, true));
            var config = CalibratorListComboBox.SelectedItem as ICalibratorConfig;
            if (config != null)
            {
                FindProfileButton.IsEnabled = config.IsSupportProfilePath;
            }
            else
            {
                FindProfileButton.IsEnabled = false;
            }
            while (updateProfileWorker.IsBusy)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            ProfileListComboBox.SelectedIndex = 0;
            calibratorProfileList.Clear();
            updateProfileWorker.RunWorkerAsync(config);
        }
    }
}
