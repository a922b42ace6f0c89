/*
 * Lets the user choose preset-mode calibration targets for one monitor, then starts calibration at
 * once or schedules it as an appointment. The constructor records the model and serial number. It
 * fills PresetModeList with the model's selectable presets and shows one to three user-mode radio
 * buttons. If the model has no preset entry, it sends the user to the user-mode page instead. Both
 * buttons collect the indices of the checked items and refuse an empty selection. The task lock
 * from the monitor's settings can disable the controls, and it is re-read whenever a device-twin
 * update arrives for this serial number while the page is loaded.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Appointment;
using ZenviVel.CalibrationTarget;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.Models;
using ZenviVel.MessageBroker;
using ZenviVel.PelneZa;
using ZenviVel.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.ZenviVelApp.Pages
{
    using PelneZaHelper = ZenviVel.PelneZa.PelneZaHelper;

    /// <summary>
    /// PresetModeTargetPage.xaml 的交互逻辑
    /// </summary>
    public partial class PresetModeTargetPage : Page
    {
        /// <summary>
        /// Bound from XAML through DataContext = this. It is filled only in the constructor, and
        /// each item's IsSelected is read when a button is clicked.
        /// </summary>
        public ObservableCollection<PresetModeItemViewModel> PresetModeList { get; } = new ObservableCollection<PresetModeItemViewModel>();

        /// <summary>
        /// Carries model, serial number and the chosen preset indices into
        /// CalibrationProcedurePage. UserModeTarget stays null because this page only picks preset
        /// modes.
        /// </summary>
        private ICalibrationData _calibrationData;

        private IProArtMessageCenter _messageCenter;

        private ILogger _logger;

        public PresetModeTargetPage(string modelName, string serialNumber, IProArtMessageCenter messageCenter, ILogger logger)
        {
            _calibrationData = new CalibrationData() { ModelName = modelName, SerialNumber = serialNumber, UserModeTarget = null, PresetModeTarget = new List<int>() };

            InitializeComponent();

            PresetModeList.Clear();

            _logger = logger;

            _messageCenter = messageCenter;

            // Must come after _calibrationData is built, because the lock lookup uses its
            // ModelName and SerialNumber.
            UpdateLockStatus();

            // Runs after UpdateLockStatus so these disables override anything the unlocked branch
            // enabled. With no model there is no monitor to calibrate.
            if (string.IsNullOrEmpty(modelName))
            {
                this.StartButton.IsEnabled = false;
                this.AppointmentButton.IsEnabled = false;
            }

            // Models without a preset entry get no list and no DataContext here. Control jumps
            // straight to user mode 1 instead.
            if (PresetModeHelper.PresetModeDictionary.Keys.Contains(modelName))
            {
                // 生成 Preset mode 选项

                foreach (PresetModeTarget presetTarget in PresetModeHelper.PresetModeDictionary[modelName])
                {
                    // Presets marked not selectable in the app are skipped, so their indices can
                    // never be sent.
                    if (presetTarget.SelectableInApp)
                    {
                        PresetModeList.Add(new PresetModeItemViewModel() { ViewModel = presetTarget, IsSelected = false });
                    }
                }

                // Show only has User mode,  presetmode 沒加入 UserModeTargetPage 時用

                var userModeCount = DisplaySupportHelper.SupportUserModeCount(modelName);

                // Example: a count of 2 shows user modes 1 and 2 and hides 3. Any count other than
                // 2 or 3, including 0, still shows mode 1.
                switch (userModeCount)
                {
                    case 3:

                        this.UserMode3RadioButton.Visibility = Visibility.Visible;
                        this.UserMode2RadioButton.Visibility = Visibility.Visible;
                        this.UserMode1RadioButton.Visibility = Visibility.Visible;

                        break;
                    case 2:
                        this.UserMode3RadioButton.Visibility = Visibility.Collapsed;
                        this.UserMode2RadioButton.Visibility = Visibility.Visible;
                        this.UserMode1RadioButton.Visibility = Visibility.Visible;

                        break;
                    default:
                        this.UserMode3RadioButton.Visibility = Visibility.Collapsed;
                        this.UserMode2RadioButton.Visibility = Visibility.Collapsed;
                        this.UserMode1RadioButton.Visibility = Visibility.Visible;
                        break;
                }

                this.DataContext = this;
            }
            else
            {
                // A failed navigation is only logged, leaving the user on this page with an empty
                // list.
                try
                {
                    this.NavigationService.Navigate(new UserModeTargetPage(modelName, serialNumber, _messageCenter, _logger, 1));
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "PresetModeTargetPage.xaml.cs: Error in PresetModeTargetPage()");
                }
            }
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            if (_calibrationData.PresetModeTarget == null)
            {
                _calibrationData.PresetModeTarget = new List<int>();
            }
            // Cleared first so clicking Start again does not append the same indices twice.
            _calibrationData.PresetModeTarget.Clear();
            foreach (var preset in PresetModeList)
            {
                if (preset.IsSelected)
                {
                    _calibrationData.PresetModeTarget.Add(preset.ViewModel.PresetModeIndex);
                }
            }
            // An empty selection shows the error dialog and stays on the page without navigating.
            if (_calibrationData.PresetModeTarget.Count == 0)
            {
                MessageDialog dialog = new MessageDialog(false)
                {
                    Title = Resource.string_error,
                    Message = Resource.string_please_select_target,
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
                return;
            }
            // 下一步
            _calibrationData.Steps = new List<string>()
            {
                Resource.string_connect_usb,
                Resource.string_connect_calibrator,
                Resource.string_warm_up_display,
            };
            // The same CalibrationData object is handed on, with the three setup steps just
            // listed.
            this.NavigationService.Navigate(new CalibrationProcedurePage(_calibrationData, _messageCenter, _logger));
        }
        /// <summary>
        /// Each radio button maps to a user-mode number from 1 to 3. A sender matching none of them
        /// does nothing.
        /// </summary>
        private void UserModeRadioButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender == this.UserMode1RadioButton)
            {
                this.NavigationService.Navigate(new UserModeTargetPage(_calibrationData.ModelName, _calibrationData.SerialNumber, _messageCenter, _logger, 1));
                return;
            }
            if (sender == this.UserMode2RadioButton)
            {
                this.NavigationService.Navigate(new UserModeTargetPage(_calibrationData.ModelName, _calibrationData.SerialNumber, _messageCenter, _logger, 2));
                return;
            }
            if (sender == this.UserMode3RadioButton)
            {
                this.NavigationService.Navigate(new UserModeTargetPage(_calibrationData.ModelName, _calibrationData.SerialNumber, _messageCenter, _logger, 3));
                return;
            }
        }

        private void AppointmentButton_Click(object sender, RoutedEventArgs e)
        {
            // A fresh appointment ID is taken before validation, so an empty selection still calls
            // GetNewID before the error dialog appears.
            AppointmentData data = new AppointmentData
            {
                ID = AppointmentHelper.GetNewID(),
                ModelName = _calibrationData.ModelName,
                SerialNumber = _calibrationData.SerialNumber
            };
            data.PresetModeTargets = new List<int>();
            foreach (var preset in PresetModeList)
            {
                if (preset.IsSelected)
                {
                    data.PresetModeTargets.Add(preset.ViewModel.PresetModeIndex);
                }
            }
            if (data.PresetModeTargets.Count == 0)
            {
                MessageDialog dialog = new MessageDialog(false)
                {
                    Title = Resource.string_error,
                    Message = Resource.string_please_select_target,
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
                return;
            }

            // Task 不顯示 Window Dialog
            _messageCenter.Publish(this, new DialogFilterMessage(true, "", true));

            // Navigates only after the filter message has been published.
            this.NavigationService.Navigate(new AppointmentProcedurePage(data, _messageCenter, _logger));
        }

        /// <summary>
        /// Wrapped in Dispatcher.Invoke because it is also reached from message-center callbacks
        /// and it touches UI controls. The settings are read anew on every call.
        /// </summary>
        private void UpdateLockStatus()
        {
            Dispatcher.Invoke(() =>
            {
                var setting = DisplayConfigSetting.GetMonitorSetting(_calibrationData.ModelName, _calibrationData.SerialNumber);

                // Any value other than true takes the unlocked branch.
                if (setting.TaskLock == true)
                {
                    this.AppointmentButton.IsLocked = true;
                    this.AppointmentButton.IsEnabled = false;
                    this.StartButton.IsEnabled = false;
                    this.StartButton.IsLocked = true;
                    this.LockedMessageDialog.ShowFloatingDialog();

                    this.PresetModeListBox.IsEnabled = false;
                }
                else
                {
                    this.AppointmentButton.IsLocked = false;
                    // Scheduling stays disabled unless the service is online or the app has admin
                    // rights, even when the monitor is unlocked.
                    this.AppointmentButton.IsEnabled = PelneZaHelper.Instance.IsServiceOnline || PelneZaHelper.Instance.IsAppHasAdmin;
                    this.StartButton.IsEnabled = true;
                    this.StartButton.IsLocked = false;

                    this.PresetModeListBox.IsEnabled = true;
                }

            });
        }

        private void AIOTEventHandler(ProArtMessage<AIOTEventMessage> message)
        {
            // Skips messages this page published itself. Also skips events for other monitors,
            // matched by serial number.
            if (message.Source == this) return;

            if (!message.Message.SerialNumber.Equals(_calibrationData.SerialNumber)) return;

            Dispatcher.Invoke(() =>
            {
                // Only DeviceTwinsUpdate events trigger a lock refresh. Every other event is
                // ignored.
                switch (message.Message.Event)
                {
                    case AIOTEventMessage.AIOTEvent.DeviceTwinsUpdate:
                        UpdateLockStatus();
                        break;
                }
            });
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Paired with the unsubscribe in Page_Unloaded so the handler stops running once the
            // page leaves the navigation frame.
            _messageCenter.Subscribe<AIOTEventMessage>(AIOTEventHandler, true);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _messageCenter.Unsubscribe<AIOTEventMessage>(AIOTEventHandler);
        }
    }
}
