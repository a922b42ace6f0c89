/*
 * Lets the user pick a calibrator instrument and one of its profiles, connects to it and then
 * moves the correlation wizard on to the confirm step. On Loaded the instrument list is rebuilt,
 * and the last used instrument is selected, or else the first one. Each instrument change or
 * refresh opens the overlay and runs updateProfileWorker, which connects in the background and
 * returns the profile list. Filling that list selects its first entry, which starts
 * setProfileWorker, and that worker's completion closes the overlay. Both workers and
 * TryConnection write correlationData.CalibratorParameter, so the last of them to succeed decides
 * what the next page receives.
 */
using ZenviVel.CalibrationTarget;
using ZenviVel.Calibrator;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.IO;
using Forms = System.Windows.Forms;
using Microsoft.Extensions.Logging;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// ConnectCalibratorPage.xaml 的互動邏輯
    /// </summary>
    public partial class CorrelationConnectCalibratorPage : Page
    {
        /// <summary>
        /// Kept false while UpdateCalibratorList rebuilds the instrument list, so that the
        /// SelectionChanged events raised by Clear and Add start no profile load. It is set to true
        /// just before the list's own selection is made, so that selection does start a load.
        /// </summary>
        private bool isInitial = false;

        /// <summary>
        /// Exposes the backing list for XAML binding; DataContext is the page itself.
        /// </summary>
        public ObservableCollection<CalibratorProfile> CalibratorProfileList { get { return calibratorProfileList; } }

        /// <summary>
        /// Rebuilt on every Loaded, with OtherCalibratorConfig always added as the last entry.
        /// </summary>
        public ObservableCollection<ICalibratorConfig> CalibraorList { get; } = new ObservableCollection<ICalibratorConfig>();

        /// <summary>
        /// Changed only on the UI thread, by the load completion handler and by
        /// FindProfileButton_Click. It is cleared before each load starts.
        /// </summary>
        private ObservableCollection<CalibratorProfile> calibratorProfileList = new ObservableCollection<CalibratorProfile>();
        private ICorrelationData correlationData;
        private CalibrationControlManager controlManager;
        private ILogger logger;
        private BackgroundWorker updateProfileWorker;
        private BackgroundWorker setProfileWorker;

        /// <summary>
        /// currentStep is the position shown by StepIndicator; NextButton_Click passes currentStep
        /// + 1 to the next page.
        /// </summary>
        public CorrelationConnectCalibratorPage(int currentStep, ICorrelationData correlationData, CalibrationControlManager controlManager, ILogger logger)
        {
            InitializeComponent();
            DataContext = this;
            this.correlationData = correlationData;
            this.controlManager = controlManager;
            this.logger = logger;
            StepIndicator.StepsSource = correlationData.CorrelationSteps;
            StepIndicator.CurrentStep = currentStep;

            // Each worker is created once and reused. RunWorkerAsync throws while a worker is
            // busy, which is why every caller first waits on IsBusy.
            updateProfileWorker = new BackgroundWorker();
            updateProfileWorker.DoWork += UpdateProfileWorker_DoWork;
            updateProfileWorker.RunWorkerCompleted += UpdateProfileWorker_RunWorkerCompleted;

            setProfileWorker = new BackgroundWorker();
            setProfileWorker.DoWork += SetProfileWorker_DoWork;
            setProfileWorker.RunWorkerCompleted += SetProfileWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Closes the overlay whether or not the profile was accepted; the boolean in e.Result is
        /// not read.
        /// </summary>
        private void SetProfileWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            this.controlManager.MessageCenter.Publish(this, new DialogFilterMessage(false));
        }

        /// <summary>
        /// Runs on the worker thread. The profile is stored in CalibratorParameter only after the
        /// connected sensor accepts it. The result is false when there is no control, no connected
        /// sensor, or the argument is not a CalibratorProfile.
        /// </summary>
        private void SetProfileWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            CalibratorProfile? profile = e.Argument as CalibratorProfile;
            if (this.controlManager.CalibrationControl != null && this.controlManager.CalibrationControl.IsSensorConnected && profile != null)
            {
                bool setResult = this.controlManager.CalibrationControl.SetCalibraotrProfile(profile);
                if (setResult)
                {
                    correlationData.CalibratorParameter.Profile = profile;
                }
                e.Result = setResult;
            }
            else
            {
                e.Result = false;
            }
        }

        /// <summary>
        /// Runs on the UI thread. A null result covers a null config, a missing control and a
        /// failed connection; all three show the failure panel and close the overlay. With a
        /// non-empty list, selecting index 0 starts setProfileWorker, and that worker's completion
        /// closes the overlay.
        /// </summary>
        private void UpdateProfileWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                List<CalibratorProfile>? profiles = e.Result as List<CalibratorProfile>;
                if (profiles != null)
                {
                    // Hides the failure panel left over from an earlier load.
                    StackPanel_GetProfileFailed.Visibility = Visibility.Hidden;

                    foreach (CalibratorProfile profile in profiles)
                    {
                        calibratorProfileList.Add(profile);
                    }
                    // An empty list (for example an embedded instrument with no Auto entry)
                    // selects nothing, so the overlay is closed here instead.
                    if (calibratorProfileList.Count > 0)
                        ProfileListComboBox.SelectedIndex = 0;
                    else
                        this.controlManager.MessageCenter.Publish(this, new DialogFilterMessage(false));
                }
                else
                {
                    StackPanel_GetProfileFailed.Visibility = Visibility.Visible;
                    ProfileListComboBox.Text = "-";
                    this.controlManager.MessageCenter.Publish(this, new DialogFilterMessage(false));
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Update Profile Failed.");
                StackPanel_GetProfileFailed.Visibility = Visibility.Visible;
                ProfileListComboBox.Text = "-";
                this.controlManager.MessageCenter.Publish(this, new DialogFilterMessage(false));
            }
        }

        /// <summary>
        /// 更新 ProfileList
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateProfileWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. For example, an instrument that supports Auto and reports
            // two profiles gives three entries, with Auto first, and Auto is stored as the
            // profile. OtherCalibratorConfig never connects: it yields only the Auto entry, or an
            // empty list. If the connection fails, an EmbeddedConfig keeps the list built so far,
            // and any other instrument yields null.
            ICalibratorConfig? config = e.Argument as ICalibratorConfig;
            if (config != null)
            {
                List<CalibratorProfile> profiles = new List<CalibratorProfile>();

                if (this.controlManager.CalibrationControl == null)
                {
                    e.Result = null;
                }
                else
                {
                    CalibratorConnectParameter parameter = new CalibratorConnectParameter()
                    {
                        InstrumentType = config,
                        Profile = null
                    };
                    // Auto is inserted before any device profiles, so it becomes index 0 and is
                    // selected by default.
                    if (config.IsSupportProfileAuto)
                    {
                        profiles.Add(new CalibratorProfile()
                        {
                            ProfileName = "Auto",
                            ProfileType = CalibratorProfileType.TYPE_AUTO,
                            ProfileChannel = 0
                        });
                    }
                    if (config is not OtherCalibratorConfig)
                    {
                        // ConnectSensor is only attempted when the instrument supports profiles,
                        // because && stops at the first false operand.
                        if (config.IsSupportProfiles && this.controlManager.CalibrationControl.ConnectSensor(parameter))
                        {
                            profiles.AddRange(this.controlManager.CalibrationControl.GetCalibratorProfileList());
                            // The connect parameter is stored only after a successful connection,
                            // with its profile set to the first entry, which is Auto whenever Auto
                            // was added.
                            correlationData.CalibratorParameter = parameter;
                            if (profiles.Count > 0)
                            {
                                correlationData.CalibratorParameter.Profile = profiles[0];
                            }
                        }
                        else
                        {
                            // An embedded instrument that cannot connect still offers its Auto
                            // entry, or an empty list; any other instrument makes the completion
                            // handler show the failure panel.
                            e.Result = config is EmbeddedConfig ? profiles : null;
                            return;
                        }
                    }
                    e.Result = profiles;
                }
            }
        }

        #region EDIDDetectButton & NextButton Block Events

        private void ConnectCalibratorPage_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateCalibratorList();
        }

        /// <summary>
        /// TryConnection runs synchronously on the UI thread, including any zero calibration, so
        /// the page stays unresponsive until it returns.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            ICalibratorConfig? config = CalibratorListComboBox.SelectedItem as ICalibratorConfig;
            int result = TryConnection(config);
            if (result == 0)
            {
                this.NavigationService.Navigate(new CorrelationConfirmPage(StepIndicator.CurrentStep + 1, correlationData, this.controlManager ,logger));
            }
            else
            {
                // The initial Message is always replaced by the switch below, because the switch
                // has a default branch.
                MessageDialog dialog = new MessageDialog(false, this.controlManager.MessageCenter)
                {
                    Title = Resource.string_error,
                    Message = "Can't not connect calibrator",
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = Window.GetWindow(this)
                };
                // -3 means zero calibration failed, and -2 means no profile was selected or the
                // instrument rejected it. -1 and any other code fall to the generic error.
                switch (result)
                {
                    case -3:
                        dialog.Message = Resource.string_zero_cal_failed;
                        break;
                    case -2:
                        dialog.Message = Resource.string_set_profile_failed;
                        break;
                    default:
                        dialog.Message = Resource.string_proartv2_error_15;
                        break;
                }
                dialog.ShowDialog();
            }
        }

        #endregion EDIDDetectButton & NextButton Block Events

        #region Back Button

        /// <summary>
        /// With no journal entry to go back to, the main window returns to the correlation start
        /// page instead.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
            else
            {
                (Window.GetWindow(this) as ZenviVelMainWindow).GoToCorrelationStartPage();
            }
        }

        #endregion Back Button

        /// <summary>
        /// 更新校正機列表
        /// </summary>
        private void UpdateCalibratorList()
        {
            // Calibrators that need zero calibration are left out of the list.
            isInitial = false;
            this.CalibraorList.Clear();
            foreach (var item in ExternCalibratorHelper.GetExternalCalibrators())
            {
                if(!item.IsNeedZeroCalibration)
                    this.CalibraorList.Add(item);
            }
            // Instruments without a config of their own are correlated from uploaded CSV data.
            this.CalibraorList.Add(new OtherCalibratorConfig());

            // The stored name is compared with each entry's GetCalibratorName. With no match,
            // index 0 is used, which is the first external calibrator, or OtherCalibratorConfig
            // when there are none.
            foreach (var item in this.CalibraorList)
            {
                if (item.GetCalibratorName() == AppConfigHelper.LastUsedCalibrator)
                {
                    isInitial = true;
                    CalibratorListComboBox.SelectedItem = item;
                    return;
                }
            }
            isInitial = true;
            CalibratorListComboBox.SelectedIndex = 0;
        }

        private void CalibratorListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isInitial)
                return;

            // Opens the overlay before any work is done; one of the completion paths closes it
            // again.
            this.controlManager.MessageCenter.Publish(this, new DialogFilterMessage(true, null, true));

            // Waits for a load already running by pumping the WinForms message loop, so the UI
            // keeps processing messages during the wait.
            while (updateProfileWorker.IsBusy)
            {
                Forms.Application.DoEvents();
            }

            ICalibratorConfig? config = CalibratorListComboBox.SelectedItem as ICalibratorConfig;
            ICalibratorConfig? previousConfig = null;
            if (e.RemovedItems.Count > 0)
            {
                previousConfig = e.RemovedItems[0] as ICalibratorConfig;
            }

            if (config != null)
            {
                // The sensor is disconnected only when it is connected and the instrument name
                // actually changed; the background load reconnects it through ConnectSensor.
                if (this.controlManager.IsConnectSensor && config.GetCalibratorName() != previousConfig?.GetCalibratorName())
                {
                    ///Disconnect and reconnect sensor
                    this.controlManager.CalibrationControl?.DisconnectSensor();
                }
                // Browsing for a profile file is enabled only for instruments that accept one.
                FindProfileButton.IsEnabled = config.IsSupportProfilePath;
            }
            else
            {
                FindProfileButton.IsEnabled = false;
            }

            switch (config)
            {
                // Clears the previously uploaded curves before asking for new CSV data. If the
                // dialog is cancelled, the first entry is reselected, which re-enters this handler
                // for that entry, and this call returns without starting a load.
                case OtherCalibratorConfig it:
                    correlationData.UcOnCorrelationData = null;
                    correlationData.UcOffCorrelationData = null;
                    UploadCSVDialog dialog = new UploadCSVDialog(this.controlManager, correlationData)
                    {
                        Owner = Window.GetWindow(this)
                    };
                    dialog.ShowDialog();
                    if (!dialog.DialogResult.GetValueOrDefault())
                    {
                        CalibratorListComboBox.SelectedIndex = 0;
                        return;
                    }
                    break;
                default:
                    break;
            }

            // Resets the selection before clearing, and the completion handler refills the list
            // once the load finishes.
            ProfileListComboBox.SelectedIndex = 0;
            calibratorProfileList.Clear();

            // Checks the worker again, because the CSV dialog above runs its own message loop and
            // a load may have started meanwhile.
            while (updateProfileWorker.IsBusy)
            {
                Forms.Application.DoEvents();
            }

            // A null config leaves e.Result null, so the failure panel is shown.
            updateProfileWorker.RunWorkerAsync(config);
        }

        /// <summary>
        /// Returns 0 on success, -1 when there is no usable instrument or the connection fails, -2
        /// for a missing or rejected profile and -3 for a failed zero calibration. The connection
        /// and profile are applied again here, even if setProfileWorker already applied them.
        /// </summary>
        private int TryConnection(ICalibratorConfig? config)
        {
            // A DummyConfig is treated the same as having no selection.
            if (config == null || config is DummyConfig)
            {
                return -1;
            }

            CalibratorConnectParameter parameter = new CalibratorConnectParameter()
            {
                InstrumentType = config,
                Profile = null
            };
            switch (config)
            {
                // CSV-based correlation needs no connection, so the parameter is stored without a
                // profile.
                case OtherCalibratorConfig:
                    correlationData.CalibratorParameter = parameter;
                    return 0;
                default:
                    if (this.controlManager.CalibrationControl != null)
                    {
                        // 尋找 CalibratorProfile
                        if (!this.controlManager.CalibrationControl.ConnectSensor(parameter))
                        {
                            return -1;
                        }

                        CalibratorProfile? profile = ProfileListComboBox.SelectedItem as CalibratorProfile;
                        if (profile == null)
                        {
                            return -2;
                        }
                        if (!this.controlManager.CalibrationControl.SetCalibraotrProfile(profile))
                        {
                            return -2;
                        }

                        parameter.Profile = profile;
                        correlationData.CalibratorParameter = parameter;
                        // The notice is acknowledged before the zero calibration starts.
                        if (config.IsNeedZeroCalibration)
                        {
                            MessageDialog dialog = new MessageDialog(false, this.controlManager.MessageCenter)
                            {
                                Title = Resource.string_notice,
                                Message = Resource.string_prepare_zero_calibration_message,
                                ButtonType = MessageBoxButton.OK,
                                PositiveText = Resource.string_ok
                            };
                            dialog.ShowDialog();
                            if (!this.controlManager.CalibrationControl.CalibratorZeroCalibration())
                            {
                                return -3; ;
                            }
                        }
                        return 0;
                    }
                    else
                        return -1;
            }
        }

        #region Button Block Events

        /// <summary>
        /// A chosen file becomes a TYPE_PATH profile, added to the list and selected, which starts
        /// setProfileWorker through the selection handler.
        /// </summary>
        private void FindProfileButton_Click(object sender, RoutedEventArgs e)
        {
            ICalibratorConfig? config = CalibratorListComboBox.SelectedItem as ICalibratorConfig;
            if (config != null)
            {
                if (!config.IsSupportProfilePath)
                {
                    logger.LogError("Calibrator is not support external profile file.");
                    return;
                }

                Forms.OpenFileDialog openFileDialog = new Forms.OpenFileDialog();
                // Description and pattern are the same; an extension "ext" gives "*.ext|*.ext".
                openFileDialog.Filter = "*." + config.ProfileExtensions + "|*." + config.ProfileExtensions;
                Forms.DialogResult dialogResult = openFileDialog.ShowDialog();
                if (Forms.DialogResult.OK == dialogResult)
                {
                    // For C:\p\a.ext the name becomes "a.ext" and the path "C:\p\", with the
                    // trailing backslash added explicitly.
                    CalibratorProfile? profile = new CalibratorProfile()
                    {
                        ProfileType = CalibratorProfileType.TYPE_PATH,
                        ProfileName = System.IO.Path.GetFileName(openFileDialog.FileName),
                        ProfileChannel = 0,
                        ProfilePath = Path.GetDirectoryName(openFileDialog.FileName) + @"\",
                    };

                    calibratorProfileList.Add(profile);
                    ProfileListComboBox.SelectedItem = profile;
                }
            }
        }

        /// <summary>
        /// Repeats the selection handler's reload for the current instrument, without disconnecting
        /// and without the CSV dialog.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.controlManager.MessageCenter.Publish(this, new DialogFilterMessage(true, null, true));
            ICalibratorConfig? config = CalibratorListComboBox.SelectedItem as ICalibratorConfig;
            if (config != null)
            {
                FindProfileButton.IsEnabled = config.IsSupportProfilePath;
            }
            else
            {
                FindProfileButton.IsEnabled = false;
            }
            // Like the selection handler, this waits for a running load, because
            // RunWorkerAsync throws if the worker is still busy.
            while (updateProfileWorker.IsBusy)
            {
                Forms.Application.DoEvents();
            }
            ProfileListComboBox.SelectedIndex = 0;
            calibratorProfileList.Clear();
            updateProfileWorker.RunWorkerAsync(config);
        }

        #endregion Button Block Events

        /// <summary>
        /// Clearing the profile list leaves no selected item, so this returns early and no profile
        /// is sent for that change.
        /// </summary>
        private void ProfileListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CalibratorProfile? profile = ProfileListComboBox.SelectedItem as CalibratorProfile;
            if (profile == null) return;

            // Waits for an earlier profile set to finish, because RunWorkerAsync throws while the
            // worker is busy.
            while (setProfileWorker.IsBusy) { Forms.Application.DoEvents(); }

            this.controlManager.MessageCenter.Publish(this, new DialogFilterMessage(true, null, true));

            setProfileWorker.RunWorkerAsync(profile);
        }
    }
}
