/*
 * Lets the user pick a calibrator and one of its profiles, check that it can reach the requested
 * brightness, and then move to the confirmation step. Changing the calibrator or pressing refresh
 * clears the profile list and starts a BackgroundWorker, which connects to the sensor off the UI
 * thread and collects the profiles. The worker's completion handler fills the combo box back on
 * the UI thread. The Next button reconnects with the chosen profile if needed, runs the brightness
 * check and navigates. calibrationData.CalibratorParameter is shared state: the worker,
 * TryConnection and later pages all read or write it.
 */
using ZenviVel.Calibrator;
using ZenviVel.CalibrationSetting;
using ZenviVel.CalibrationTarget;
using ZenviVel.CustomComponent;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ZenviVelApp.CalibrationSettings;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Microsoft.Extensions.Logging;

namespace ZenviVel.ZenviVelApp.Pages
{
    public partial class SoftwareConnectCalibratorPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Read-only view of the backing list so the XAML can bind to it; the list is cleared and
        /// refilled in place, never replaced.
        /// </summary>
        public ObservableCollection<CalibratorProfile> CalibratorProfileList
        {
            get { return calibratorProfileList; }
        }

        /// <summary>
        /// Calibrators offered in CalibratorListComboBox, rebuilt by UpdateCalibratorList.
        /// </summary>
        public ObservableCollection<ICalibratorConfig> CalibraorList { get; } = new ObservableCollection<ICalibratorConfig>();
        private ObservableCollection<CalibratorProfile> calibratorProfileList = new ObservableCollection<CalibratorProfile>();

        private ICalibrationData calibrationData;
        private CalibrationControlManager controlManager;
        private ILogger logger;
        /// <summary>
        /// Runs profile loading off the UI thread; at most one run at a time, since callers wait
        /// for IsBusy to clear before starting another.
        /// </summary>
        private BackgroundWorker updateProfileWorker;

        public SoftwareConnectCalibratorPage(int currentStep, ICalibrationData calibrationData, CalibrationControlManager controlManager, ILogger logger)
        {
            InitializeComponent();
            // The page binds to itself, so XAML bindings resolve against CalibratorProfileList and
            // CalibraorList.
            DataContext = this;

            this.calibrationData = calibrationData;
            this.controlManager = controlManager;
            this.logger = logger;

            StepIndicator.StepsSource = calibrationData.Steps;
            StepIndicator.CurrentStep = currentStep;

            updateProfileWorker = new BackgroundWorker();
            updateProfileWorker.DoWork += UpdateProfileWorker_DoWork;
            updateProfileWorker.RunWorkerCompleted += UpdateProfileWorker_RunWorkerCompleted;
            // The list is filled before Loaded runs, so ConnectCalibratorPage_Loaded can restore
            // the last used calibrator from it.
            UpdateCalibratorList();
        }

        /// <summary>
        /// Runs on the UI thread, so it can safely touch the controls and the bound collection
        /// filled by DoWork.
        /// </summary>
        private void UpdateProfileWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // A null result from DoWork (no control, failed connection, or no config passed)
                // lands in the else branch and shows the failure panel.
                if (e.Result is List<CalibratorProfile> result)
                {
                    StackPanel_GetProfileFailed.Visibility = Visibility.Hidden;
                    foreach (CalibratorProfile profile in result)
                    {
                        calibratorProfileList.Add(profile);
                    }
                    // Selects the first profile, which is the "Auto" entry when DoWork added one.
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
                logger.LogError(ex, "Update Profile Failed.");
                StackPanel_GetProfileFailed.Visibility = Visibility.Visible;
                ProfileListComboBox.Text = "-";
            }

            // Sent with false on every path, success, failure or exception; SelectionChanged and
            // RefreshButton_Click send it with true before starting the worker.
            controlManager.MessageCenter.Publish(this, new DialogFilterMessage(false, null, null));
        }

        /// <summary>
        /// Runs on the worker thread. If the argument is not an ICalibratorConfig, e.Result keeps
        /// its default of null.
        /// </summary>
        private void UpdateProfileWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            if (e.Argument is ICalibratorConfig config)
            {
                List<CalibratorProfile> result = new List<CalibratorProfile>();

                if (controlManager.CalibrationControl == null)
                {
                    e.Result = null;
                }
                else
                {
                    CalibratorConnectParameter paramter = new CalibratorConnectParameter()
                    {
                        InstrumentType = config,
                        Profile = null
                    };

                    // Only these two model support types get an "Auto" entry, and it is placed
                    // first in the list ahead of the device profiles.
                    if (DisplaySupportHelper.GetCalibrationSupportType(calibrationData.ModelName) == DisplaySupportHelper.DDCSupportType.BRIVERIA_PASupportDDC ||
                            DisplaySupportHelper.GetCalibrationSupportType(calibrationData.ModelName) == DisplaySupportHelper.DDCSupportType.BRIVERIA_PANonSupportDDC)
                    {
                        if (config.IsSupportProfileAuto)
                        {
                            result.Add(new CalibratorProfile()
                            {
                                ProfileName = "Auto",
                                ProfileType = CalibratorProfileType.TYPE_AUTO,
                                ProfileChannel = 0
                            });
                        }
                    }

                    // ConnectSensor is only tried when the config supports profiles. Example: Auto
                    // is supported and the sensor returns two profiles, so the result is [Auto,
                    // p1, p2] and the stored Profile is Auto.
                    if (config.IsSupportProfiles && controlManager.CalibrationControl.ConnectSensor(paramter))
                    {
                        result.AddRange(controlManager.CalibrationControl.GetCalibratorProfileList());
                        calibrationData.CalibratorParameter = paramter;

                        if (result.Count > 0)
                        {
                            // Defaults the stored profile to the first entry, which matches the
                            // combo box selection made in RunWorkerCompleted.
                            calibrationData.CalibratorParameter.Profile = result[0];
                        }
                    }
                    else
                    {
                        // An embedded calibrator still counts as success, with an empty list or
                        // one holding only "Auto". Any other calibrator gets null and the failure
                        // panel.
                        if (config is EmbeddedConfig)
                        {
                            e.Result = result;
                        }
                        else
                        {
                            e.Result = null;
                        }
                        return;
                    }

                    e.Result = result;
                }
            }
        }

        /// <summary>
        /// Restores the calibrator saved in AppConfigHelper.LastUsedCalibrator. If it is no longer
        /// listed, the first entry is selected, which triggers SelectionChanged when the selection
        /// changes.
        /// </summary>
        private void ConnectCalibratorPage_Loaded(object sender, RoutedEventArgs e)
        {
            ICalibratorConfig? selectedConfig = CalibratorListComboBox.SelectedItem as ICalibratorConfig;

            if (AppConfigHelper.LastUsedCalibrator != selectedConfig?.GetCalibratorName())
            {
                foreach (ICalibratorConfig config in this.CalibraorList)
                {
                    if (config.GetCalibratorName() == AppConfigHelper.LastUsedCalibrator)
                    {
                        CalibratorListComboBox.SelectedItem = config;
                        return;
                    }
                }

                CalibratorListComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Reconnects only when no sensor is connected, or when the selected profile is not the
        /// same object as the stored one. A profile that merely looks equal still forces a
        /// reconnect.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            ICalibratorConfig? selectedConfig = CalibratorListComboBox.SelectedItem as ICalibratorConfig;

            if (!controlManager.IsConnectSensor || !ReferenceEquals(calibrationData.CalibratorParameter?.Profile, ProfileListComboBox.SelectedItem))
            {
                int result = TryConnection(selectedConfig);
                if (result != 0)
                {
                    MessageDialog messageDialog = new MessageDialog(false, controlManager.MessageCenter)
                    {
                        Title = Resource.string_error,
                        Message = Resource.string_calibrator_not_connect_content,
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this)
                    };

                    // TryConnection codes: -1 means no connection, -2 means the profile could not
                    // be set, -3 means zero calibration failed.
                    switch (result)
                    {
                        case -1:
                            messageDialog.Message = Resource.string_calibrator_not_connect_content;
                            break;

                        case -2:
                            messageDialog.Message = Resource.string_set_profile_failed;
                            break;

                        case -3:
                            messageDialog.Message = Resource.string_zero_cal_failed;
                            break;
                    }

                    messageDialog.ShowDialog();

                    return;
                }
            }

            if (!CheckBrightnessLimit(selectedConfig, calibrationData))
            {
                return;
            }

            // Going forward reuses the page already in the journal. LastUsedCalibrator is only
            // saved when a new confirmation page is built.
            if (NavigationService.CanGoForward)
            {
                NavigationService.GoForward();
            }
            else
            {
                // Reaching here needs a non-null selection, because CheckBrightnessLimit returns
                // false for a null config.
                AppConfigHelper.LastUsedCalibrator = selectedConfig!.GetCalibratorName();
                NavigationService.Navigate(new SoftwareCalibrationConfirmPage(StepIndicator.CurrentStep + 1, calibrationData, controlManager, logger));
            }
        }

        /// <summary>
        /// With no page to go back to, control returns to the main window's history page.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            else
            {
                if (System.Windows.Window.GetWindow(this) is ZenviVelMainWindow mainWindow)
                {
                    mainWindow.GoToHistroyPage();
                }
            }
        }

        private void UpdateCalibratorList()
        {
            CalibraorList.Clear();

            // When the model supports an embedded sensor, it is listed first, so SelectedIndex 0
            // picks it.
            if (DisplaySupportHelper.GetEmbeddedSensorSupport(calibrationData.ModelName) != DisplaySupportHelper.EmbeddedSensorPosition.NotSupport)
            {
                CalibraorList.Add(new EmbeddedConfig(8));
            }

            foreach (ICalibratorConfig config in ExternCalibratorHelper.GetExternalCalibrators(controlManager.CalibrationControl?.CurrentDisplay))
            {
                // External calibrators that need zero calibration are left out of the list.
                if (!config.IsNeedZeroCalibration) CalibraorList.Add(config);
            }
        }

        private void CalibratorListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Pumps window messages until any running profile load ends, because RunWorkerAsync
            // throws while the worker is busy.
            while (updateProfileWorker.IsBusy)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            controlManager.MessageCenter.Publish(this, new DialogFilterMessage(true, null, true));

            ICalibratorConfig? config = CalibratorListComboBox.SelectedItem as ICalibratorConfig;
            ICalibratorConfig? removeConfig = null;
            if (e.RemovedItems.Count > 0)
            {
                removeConfig = e.RemovedItems[0] as ICalibratorConfig;
            }

            if (config != null)
            {
                if (controlManager.IsConnectSensor)
                {
                    // Disconnects only when the calibrator name really changed, so picking the
                    // same device again keeps the connection.
                    if (config.GetCalibratorName() != removeConfig?.GetCalibratorName())
                    {
                        controlManager.CalibrationControl?.DisconnectSensor();
                    }
                }

                if (config is not EmbeddedConfig)
                {
                    // The maximum-luminance notice is only rewritten for external calibrators.
                    TextBlock_MaxiumLuminanceNotice.Text = string.Format(Resource.string_calibrator_notices, config.GetCalibratorName(), config.GetMaxLum());
                }

                FindProfileButton.IsEnabled = config.IsSupportProfilePath;
            }
            else
            {
                FindProfileButton.IsEnabled = false;
            }

            // Resets the selection, then empties the list so RunWorkerCompleted can refill it and
            // select index 0 again.
            ProfileListComboBox.SelectedIndex = 0;
            calibratorProfileList.Clear();

            while (updateProfileWorker.IsBusy)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            // A null config is passed as is; DoWork then leaves the result null and the failure
            // panel appears.
            updateProfileWorker.RunWorkerAsync(config);
        }

        /// <summary>
        /// Connects with the selected config and profile. Returns 0 on success, -1 if the
        /// connection fails, -2 if the profile fails and -3 if zero calibration fails.
        /// CalibratorParameter is stored before zero calibration, so a -3 still leaves the new
        /// parameter in place.
        /// </summary>
        private int TryConnection(ICalibratorConfig? config)
        {
            if (config == null || config is DummyConfig)
            {
                return -1;
            }

            CalibratorConnectParameter paramter = new CalibratorConnectParameter()
            {
                InstrumentType = config
            };

            if (controlManager.CalibrationControl != null)
            {
                if (!controlManager.CalibrationControl.ConnectSensor(paramter))
                {
                    return -1;
                }

                // Uses the profile chosen in the combo box, which can be one added by
                // FindProfileButton_Click.
                CalibratorProfile? profile = ProfileListComboBox.SelectedItem as CalibratorProfile;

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

                paramter.Profile = profile;
                calibrationData.CalibratorParameter = paramter;
                if (config.IsNeedZeroCalibration)
                {
                    // The prompt has no Owner, unlike the error dialogs.
                    MessageDialog messageDialog = new MessageDialog(false, controlManager.MessageCenter)
                    {
                        Title = Resource.string_notice,
                        Message = Resource.string_prepare_zero_calibration_message,
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok
                    };
                    messageDialog.ShowDialog();

                    if (!controlManager.CalibrationControl.CalibratorZeroCalibration())
                    {
                        return -3;
                    }
                }
            }
            else return -1;

            return 0;
        }

        /// <summary>
        /// Returns true when the target brightness fits the calibrator. A Limited user-mode target
        /// returns true at once and skips the preset checks.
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

                // Example: the target is 1000 and the calibrator maximum is 800. The user
                // confirms, the target becomes 800 and its name is cleared, so it no longer
                // matches a named target.
                if (data.UserModeTarget.Brightness > config.GetMaxLum())
                {
                    MessageDialog messageDialog = new MessageDialog(false, controlManager.MessageCenter)
                    {
                        Title = Resource.string_error,
                        Message = string.Format(Resource.string_over_spyderx, config.GetMaxLum()),
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this)
                    };
                    messageDialog.ShowDialog();

                    if (messageDialog.DialogResult == true)
                    {
                        data.UserModeTarget.Brightness = (int)config.GetMaxLum();
                        data.UserModeTarget.TargetName = string.Empty;
                        return true;
                    }
                    return false;
                }
            }

            if (data.PresetModeTarget != null)
            {
                // Preset ids with no matching target are skipped. The first preset over the limit
                // shows an error and fails; no clamping is offered.
                foreach (int id in data.PresetModeTarget)
                {
                    PresetModeTarget? target = PresetModeHelper.GetPresetModeTarget(data.ModelName, id);

                    if (target == null)
                    {
                        continue;
                    }

                    if (GetPresetModeBrightness(data.ModelName, target) > config.GetMaxLum())
                    {
                        MessageDialog messageDialog = new MessageDialog(false, controlManager.MessageCenter)
                        {
                            Title = Resource.string_error,
                            Message = string.Format(Resource.string_preset_mode_over_spyderx, config.GetMaxLum()),
                            ButtonType = MessageBoxButton.OK,
                            PositiveText = Resource.string_ok,
                            Owner = Window.GetWindow(this)
                        };
                        messageDialog.ShowDialog();
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A positive Brightness is used directly and a negative one counts as 100. At zero,
        /// BrightnessUI (or else PWMSetting) is treated as a percentage of the model's HDR, DICOM
        /// or SDR maximum, picked by EOTF. Example: BrightnessUI 50 with an SDR maximum of 400
        /// gives 200. If both are zero, the result is 0.
        /// </summary>
        private static double GetPresetModeBrightness(string modelName, PresetModeTarget target)
        {
            if (target.Brightness > 0)
            {
                return target.Brightness;
            }
            else if(target.Brightness < 0)
            {
                return 100;
            }
            else
            {
                ICalibrationSetting settings = CalibrationSettingFactory.GetCalibrationSetting(modelName);
                double brightnessUI = 0;

                if (target.BrightnessUI > 0)
                {
                    brightnessUI = target.BrightnessUI;
                }
                else if (target.PWMSetting > 0)
                {
                    brightnessUI = target.PWMSetting;
                }

                switch (target.EOTF)
                {
                    case DataType.EOTF.PQ:
                    case DataType.EOTF.HLG:
                        return brightnessUI * settings.HDRBrightnessSettings.Max / 100;

                    case DataType.EOTF.DICOM:
                        return brightnessUI * settings.DICOMBrightnessSettings.Max / 100;

                    default:
                        return brightnessUI * settings.SDRBrightnessSettings.Max / 100;
                }
            }
        }

        private void FindProfileButton_Click(object sender, RoutedEventArgs e)
        {
            ICalibratorConfig? config = CalibratorListComboBox.SelectedItem as ICalibratorConfig;

            if (config == null)
            {
                return;
            }

            if (!config.IsSupportProfilePath)
            {
                logger.LogError("Calibrator is not support external profile file.");
                return;
            }

            OpenFileDialog dialog = new OpenFileDialog();
            // Builds a pattern such as "*.ext|*.ext" from the config's extension, as display text
            // and filter.
            dialog.Filter = "*." + config.ProfileExtensions + "|*." + config.ProfileExtensions;

            if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
            {
                // The path keeps a trailing backslash and the file name is stored apart as
                // ProfileName. This entry is lost when the list is reloaded on a selection change
                // or refresh.
                CalibratorProfile profile = new CalibratorProfile()
                {
                    ProfileType = CalibratorProfileType.TYPE_PATH,
                    ProfileName = System.IO.Path.GetFileName(dialog.FileName),
                    ProfileChannel = 0,
                    ProfilePath = System.IO.Path.GetDirectoryName(dialog.FileName) + "\\"
                };

                calibratorProfileList.Add(profile);
                ProfileListComboBox.SelectedItem = profile;
            }
        }

        /// <summary>
        /// Reloads profiles for the current calibrator in the same way as SelectionChanged, but
        /// keeps the sensor connection and leaves the notice text as is.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            controlManager.MessageCenter.Publish(this, new DialogFilterMessage(true, null, true));

            ICalibratorConfig? config = CalibratorListComboBox.SelectedItem as ICalibratorConfig;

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
