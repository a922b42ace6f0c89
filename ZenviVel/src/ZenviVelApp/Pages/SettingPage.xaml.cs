/*
 * Shows and changes a single monitor's on-screen display profiles: which stored calibration
 * histories are assigned to its user modes and preset modes, along with user-mode renaming and
 * preset resets. Device work runs on three BackgroundWorkers (connect, apply and reset). Each one
 * opens a connection through the CalibrationControlManager, does its work and disconnects, and its
 * completion handler then updates the UI and hides the calibrating overlay. For apply and reset,
 * the completion handler also publishes DisplaySettingChanged true, pairing with the false
 * published when the action started. The page loads a DisplayConfigSetting from GetMonitorSetting
 * and the workers edit and save that same object, so the combo box selections are compared against
 * it to find pending changes. Page_Loaded must initialise the control before the connect worker
 * starts, and UpdateOsdProfilesLayout rebuilds the preset grid after connect and after reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Extensions.Logging;
using ZenviVel.CalibrationTarget;
using ZenviVel.DataType;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ZenviVelCore;
using ZenviVel.ViewModel;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// SettingPage
    /// </summary>
    public partial class SettingPage : Page
    {
        /// <summary>
        /// Model name and serial number identify the monitor for every GetMonitorSetting and
        /// ConnectMonitor call; both are copied from the display in the constructor.
        /// </summary>
        private string _modelName;
        private string _serialNumber;
        private ILogger _logger;
        /// <summary>
        /// Kept so Page_Loaded can pass it to InitialCalibrateControl.
        /// </summary>
        private IDisplayModel _currentDisplay;
        /// <summary>
        /// The settings object the workers edit and save; AIOTEventHandler replaces it with a
        /// freshly loaded one on a device-twin update.
        /// </summary>
        private DisplayConfigSetting _setting;
        /// <summary>
        /// Owns the CalibrationControl; it is initialised in Page_Loaded and released in
        /// Page_Unloaded.
        /// </summary>
        private CalibrationControlManager _controlManager;
        /// <summary>
        /// Each worker is created once in the constructor and reused for every run; RunWorkerAsync
        /// throws while a worker is still busy, so the buttons that start the reset and apply
        /// workers are disabled first.
        /// </summary>
        private BackgroundWorker _connectWorker;
        private BackgroundWorker _resetModeWorker;
        private BackgroundWorker _applyOsdModeWorker;
        /// <summary>
        /// May be null; every use goes through ?. so that a page outside the main window simply
        /// skips the overlay.
        /// </summary>
        private ZenviVelMainWindow _mainWindow;
        private IProArtMessageCenter _messageCenter;
        /// <summary>
        /// Filled by the connect worker on a background thread and read afterwards on the UI thread
        /// for layout and renaming; it stays null if connect never ran or the control returned
        /// nothing.
        /// </summary>
        private UserModeInfo _userModeInfo = null;

        /// <summary>
        /// Bound through DataContext = this and refilled by UpdateOsdProfilesLayout with the
        /// hardware, non-preset histories offered as user-mode choices.
        /// </summary>
        public ObservableCollection<HistoryModel> UserModeHistoryList { get; } = new ObservableCollection<HistoryModel>();

        public SettingPage(IDisplayModel currentDisplay, ILogger logger, IProArtMessageCenter messageCenter)
        {
            InitializeComponent();
            _modelName = currentDisplay.ModelName;
            _serialNumber = currentDisplay.SerialNumber;
            _currentDisplay = currentDisplay;
            _logger = logger;
            // The third argument is passed as null here and again on reload in AIOTEventHandler.
            _setting = DisplayConfigSetting.GetMonitorSetting(_modelName, _serialNumber, null);
            _messageCenter = messageCenter;
            DataContext = this;

            // Models without usage-hour support show the not-supported text in place of the hour
            // text.
            if (!DisplaySupportHelper.IsSuppotUsageHour(_setting.ModelName))
            {
                TextBlock_NotSupport.Visibility = Visibility.Visible;
                TextBlock_UseageHour.Visibility = Visibility.Collapsed;
                TextBlock_NotSupport.Text = Resource.string_not_support_calbrate_hour;
            }
            else
            {
                TextBlock_NotSupport.Visibility = Visibility.Collapsed;
                TextBlock_UseageHour.Visibility = Visibility.Visible;
            }

            // Read again in Page_Loaded, once the page sits inside a window.
            _mainWindow = Window.GetWindow(this) as ZenviVelMainWindow;
            _controlManager = new CalibrationControlManager(messageCenter);

            // Each DoWork runs on a thread-pool thread, while RunWorkerCompleted comes back to the
            // UI thread that started the worker, which is where the controls are touched.
            _connectWorker = new BackgroundWorker();
            _connectWorker.DoWork += ConnectWorker_DoWork;
            _connectWorker.RunWorkerCompleted += ConnectWorker_RunWorkerCompleted;

            _applyOsdModeWorker = new BackgroundWorker();
            _applyOsdModeWorker.DoWork += ApplyOsdModeWorker_DoWork;
            _applyOsdModeWorker.RunWorkerCompleted += ApplyOsdModeWorker_RunWorkerCompleted;

            _resetModeWorker = new BackgroundWorker();
            _resetModeWorker.DoWork += ResetModeWorker_DoWork;
            _resetModeWorker.RunWorkerCompleted += ResetModeWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Handles AIOT messages from the message center; Page_Loaded subscribes it and
        /// Page_Unloaded unsubscribes it.
        /// </summary>
        private void AIOTEventHandler(ProArtMessage<AIOTEventMessage> message)
        {
            // Ignores messages this page published itself, such as the USBConnectted notice sent
            // after connecting.
            if (message.Source == this)
                return;
            if (!message.Message.SerialNumber.Equals(_serialNumber))
                return;

            // Marshals onto the UI thread because UpdateLockStatus touches controls; the settings
            // are reloaded first so that a changed OSDProfileLock takes effect.
            Dispatcher.Invoke(() =>
            {
                if (message.Message.Event != AIOTEventMessage.AIOTEvent.DeviceTwinsUpdate)
                    return;
                _setting = DisplayConfigSetting.GetMonitorSetting(_modelName, _serialNumber, null);
                UpdateLockStatus();
            });
        }

        /// <summary>
        /// Runs on the UI thread after a reset. It re-enables the reset button that the click
        /// disabled and publishes DisplaySettingChanged true to close the change begun in
        /// OsdModeResetButton_Click.
        /// </summary>
        private void ResetModeWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            OsdModeResetButton.IsEnabled = true;
            _messageCenter.Publish(this, new EventHandlerControlMessage(EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, true));

            // An error, or a null or non-bool Result, counts as failure, because GetValueOrDefault
            // gives false.
            if (e.Error != null || !(e.Result as bool?).GetValueOrDefault())
            {
                MessageDialog dialog = new MessageDialog(false, null)
                {
                    Title = Resource.string_error,
                    Message = Resource.string_apply_osd_setting_failed,
                    ButtonType = MessageBoxButton.OK,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
            }

            // Rebuilds the grid so that the presets just reset lose their saved selection in the
            // combo boxes.
            UpdateOsdProfilesLayout();
            _mainWindow?.ShowCalibratingFilter(false, "", false);
        }

        /// <summary>
        /// The argument is the list of preset indices chosen in the reset dialog, possibly empty.
        /// </summary>
        private void ResetModeWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            List<int> presetModeIndices = e.Argument as List<int>;
            // A missing list is treated as nothing to reset and reports success without touching
            // the monitor.
            if (presetModeIndices == null)
            {
                e.Result = true;
                return;
            }
            if (_controlManager == null || _controlManager.CalibrationControl == null)
            {
                e.Result = false;
                return;
            }

            if (!_controlManager.CalibrationControl.ConnectMonitor(_modelName, _serialNumber, true))
            {
                e.Result = false;
                return;
            }

            if (!_controlManager.CalibrationControl.ResetPresetMode(presetModeIndices))
            {
                e.Result = false;
            }
            else
            {
                // Removes the saved history name for each reset index that has one; for example,
                // resetting [3, 5] when only 3 is stored removes key 3 and skips 5. ToList is
                // needed because ForEach is a List method.
                presetModeIndices.Where(i => _setting.PresetModeSettingList.ContainsKey(i))
                    .ToList()
                    .ForEach(i => _setting.PresetModeSettingList.Remove(i));
                _setting.SaveMonitorModel(_logger);
                e.Result = true;
            }
            // Reached after either reset outcome, so the connection opened above is closed.
            _controlManager.CalibrationControl.DisconnectMonitor();
        }

        /// <summary>
        /// Publishes DisplaySettingChanged true to pair with the false from
        /// ApplyOsdModeButton_Click. On failure it shows a dialog and a toast; on success it shows
        /// only a toast.
        /// </summary>
        private void ApplyOsdModeWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _messageCenter.Publish(this, new EventHandlerControlMessage(EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, true));

            if (e.Error != null || !(e.Result as bool?).GetValueOrDefault())
            {
                // -1 is shown when there is no control to ask for LastError.
                int errorCode = -1;
                if (_controlManager?.CalibrationControl != null)
                {
                    errorCode = _controlManager.CalibrationControl.LastError;
                }
                MessageDialog dialog = new MessageDialog(false, null)
                {
                    Title = Resource.string_error,
                    Message = Resource.string_apply_osd_setting_failed + "\n" + Resource.string_error_code + errorCode.ToString(),
                    ButtonType = MessageBoxButton.OK,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
                _messageCenter.Publish(this, new ProArtToastMessage { Messsage = Resource.string_apply_osd_setting_failed });
            }
            else
            {
                _messageCenter.Publish(this, new ProArtToastMessage { Messsage = Resource.string_apply_osd_setting_success });
            }

            // The apply button stays disabled here; only OsdModeComboBox_SelectionChanged enables
            // it again.
            _mainWindow?.ShowCalibratingFilter(false, "", false);
        }

        /// <summary>
        /// The argument is the dictionary of pending changes from GetUpdateDict; UpdateOsdModes
        /// applies it while connected and removes keys from it as it goes.
        /// </summary>
        private void ApplyOsdModeWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Dictionary<int, string> updates = e.Argument as Dictionary<int, string>;
            if (updates == null || _controlManager == null || _controlManager.CalibrationControl == null)
            {
                e.Result = false;
                return;
            }

            if (!_controlManager.CalibrationControl.ConnectMonitor(_modelName, _serialNumber, true))
            {
                e.Result = false;
                return;
            }

            // Disconnects after UpdateOsdModes returns, whether it reported success or failure.
            e.Result = UpdateOsdModes(updates);
            _controlManager.CalibrationControl.DisconnectMonitor();
        }

        /// <summary>
        /// Shows the connection result, enables the reset button only for models with a preset
        /// table, and announces a USB connection to other subscribers; in every case it then builds
        /// the profile layout, applies the lock state and hides the overlay.
        /// </summary>
        private void ConnectWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // ConnectMonitor's result arrives as a bool?. A null result, from a missing manager or
            // control, or an error in DoWork, is shown as disconnected.
            if (e.Error == null && (e.Result as bool?).GetValueOrDefault())
            {
                ConnectionStatusTextBlock.Text = Resource.string_connected;
                ConnectionStatusTextBlock.Foreground = (SolidColorBrush)FindResource("SuccessStokeBrush");
                if (PresetModeHelper.PresetModeDictionary.ContainsKey(_setting.ModelName))
                {
                    OsdModeResetButton.IsEnabled = true;
                }
                _messageCenter.Publish(this, new AIOTEventMessage
                {
                    Event = AIOTEventMessage.AIOTEvent.USBConnectted,
                    ModelName = _modelName,
                    SerialNumber = _serialNumber
                });
            }
            else
            {
                ConnectionStatusTextBlock.Text = Resource.string_disconnected;
                ConnectionStatusTextBlock.Foreground = (SolidColorBrush)FindResource("ErrorStokeBrush");
                OsdModeResetButton.IsEnabled = false;
            }

            UpdateOsdProfilesLayout();
            UpdateLockStatus();
            _mainWindow?.ShowCalibratingFilter(false, "", false);
        }

        /// <summary>
        /// Connects once to read the monitor's user-mode state, then disconnects.
        /// </summary>
        private void ConnectWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = _controlManager?.CalibrationControl?.ConnectMonitor(_modelName, _serialNumber, true);
            // Read even when the connection failed; later layout and renaming depend on it.
            _userModeInfo = _controlManager?.CalibrationControl?.GetUserModeInfor();

            // Monitor-side names for indices 0 to 2 (user modes 1 to 3) become local aliases, but
            // an empty name or the literal "User Mode" leaves the stored alias as it is. Example:
            // names "Print", "" and "User Mode" set only UserMode1Alias, to "Print". The settings
            // are saved whenever renaming is supported, even if no alias changed.
            if (_userModeInfo != null && _userModeInfo.IsSupportRename && _controlManager != null)
            {
                string userMode1Name = _controlManager.CalibrationControl?.GetCurrentUserModeName(0, _userModeInfo.MaxRenameLength);
                string userMode2Name = _controlManager.CalibrationControl?.GetCurrentUserModeName(1, _userModeInfo.MaxRenameLength);
                string userMode3Name = _controlManager.CalibrationControl?.GetCurrentUserModeName(2, _userModeInfo.MaxRenameLength);

                if (!string.IsNullOrEmpty(userMode1Name) && !userMode1Name.Equals("User Mode"))
                {
                    _setting.UserMode1Alias = userMode1Name;
                }
                if (!string.IsNullOrEmpty(userMode2Name) && !userMode2Name.Equals("User Mode"))
                {
                    _setting.UserMode2Alias = userMode2Name;
                }
                if (!string.IsNullOrEmpty(userMode3Name) && !userMode3Name.Equals("User Mode"))
                {
                    _setting.UserMode3Alias = userMode3Name;
                }
                _setting.SaveMonitorModel(_logger);
            }

            // Disconnects whether or not the connect succeeded.
            _controlManager?.CalibrationControl?.DisconnectMonitor();
        }

        /// <summary>
        /// Refreshes the alias labels and user-mode rows, refills the user-mode history list, and
        /// rebuilds the preset-mode grid from scratch, so it can be called again after connect and
        /// after reset.
        /// </summary>
        private void UpdateOsdProfilesLayout()
        {
            UpdateUserModeAlias();
            // Chooses which user-mode rows are shown: a count of 1 shows row 1, a count of 3 shows
            // all three, and any other value shows rows 1 and 2.
            int userModeCount = DisplaySupportHelper.SupportUserModeCount(_modelName);

            Visibility renameVisibility = DisplaySupportHelper.IsSupportUserNameAlias(_modelName) ? Visibility.Visible : Visibility.Collapsed;
            RenameUserMode1Button.Visibility = renameVisibility;
            RenameUserMode2Button.Visibility = renameVisibility;
            RenameUserMode3Button.Visibility = renameVisibility;

            switch (userModeCount)
            {
                case 1:
                    UserMode1StackPanel.Visibility = Visibility.Visible;
                    UserMode2StackPanel.Visibility = Visibility.Collapsed;
                    UserMode3StackPanel.Visibility = Visibility.Collapsed;
                    break;
                case 3:
                    UserMode1StackPanel.Visibility = Visibility.Visible;
                    UserMode2StackPanel.Visibility = Visibility.Visible;
                    UserMode3StackPanel.Visibility = Visibility.Visible;
                    break;
                default:
                    UserMode1StackPanel.Visibility = Visibility.Visible;
                    UserMode2StackPanel.Visibility = Visibility.Visible;
                    UserMode3StackPanel.Visibility = Visibility.Collapsed;
                    break;
            }

            // When the monitor reported user-mode info, UserModeNum enables the first 1, 2 or 3
            // rows, and any other value leaves IsEnabled unchanged. Rename buttons are only ever
            // enabled here, never disabled.
            if (_userModeInfo != null)
            {
                switch (_userModeInfo.UserModeNum)
                {
                    case 1:
                        UserMode1StackPanel.IsEnabled = true;
                        UserMode2StackPanel.IsEnabled = false;
                        UserMode3StackPanel.IsEnabled = false;
                        break;
                    case 2:
                        UserMode1StackPanel.IsEnabled = true;
                        UserMode2StackPanel.IsEnabled = true;
                        UserMode3StackPanel.IsEnabled = false;
                        break;
                    case 3:
                        UserMode1StackPanel.IsEnabled = true;
                        UserMode2StackPanel.IsEnabled = true;
                        UserMode3StackPanel.IsEnabled = true;
                        break;
                }
                if (_userModeInfo.IsSupportRename)
                {
                    RenameUserMode1Button.IsEnabled = true;
                    RenameUserMode2Button.IsEnabled = true;
                    RenameUserMode3Button.IsEnabled = true;
                }
            }

            // Clears and rebuilds the grid. Columns 0, 2 and 4 are fixed 314-pixel slots for
            // presets with star-sized gaps between them, and row 0 is an 80-pixel row that preset
            // panels never use because they start at firstPresetRow.
            int firstPresetRow = 1;
            OsdProfileList_Grid.Children.Clear();
            OsdProfileList_Grid.ColumnDefinitions.Clear();
            OsdProfileList_Grid.RowDefinitions.Clear();
            OsdProfileList_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(314d, GridUnitType.Pixel) });
            OsdProfileList_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
            OsdProfileList_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(314d, GridUnitType.Pixel) });
            OsdProfileList_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
            OsdProfileList_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(314d, GridUnitType.Pixel) });
            OsdProfileList_Grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80d, GridUnitType.Pixel) });

            // Sorted descending by NameDateString compared as a string; both the user-mode list
            // and each preset's list keep that order.
            IOrderedEnumerable<HistoryModel> histories = _setting.HistoryList.OfType<HistoryModel>().OrderByDescending(hm => hm.NameDateString);

            UserModeHistoryList.Clear();
            foreach (HistoryModel history in histories)
            {
                if (!history.IsPresetMode && history.CalibrationType == CalibrationType.Hardware)
                {
                    UserModeHistoryList.Add(history);
                }
            }

            // Selects each user-mode combo box by the history name stored in the settings.
            UserMode1ComboBox.SelectedValue = _setting.UserMode1;
            UserMode2ComboBox.SelectedValue = _setting.UserMode2;
            UserMode3ComboBox.SelectedValue = _setting.UserMode3;

            // Models with no entry in PresetModeHelper get no preset rows, and the Apply button is
            // disabled and left that way.
            if (!PresetModeHelper.PresetModeDictionary.ContainsKey(_setting.ModelName))
            {
                ApplyOsdModeButton.IsEnabled = false;
                return;
            }

            // Only presets marked SelectableInApp get a cell, three to a row. With 7 presets,
            // Ceiling(7/3f) = 3 rows are added after row 0; preset i = 4 goes to row 1 + 4/3 = 2,
            // column 4 % 3 * 2 = 2, and i = 6 goes to row 3, column 0.
            List<PresetModeTarget> presetModes = PresetModeHelper.PresetModeDictionary[_setting.ModelName].FindAll(x => x.SelectableInApp);
            int presetModeCount = presetModes.Count;
            int rowCount = (int)Math.Ceiling(presetModeCount / 3f);
            for (int row = 0; row < rowCount; row++)
            {
                OsdProfileList_Grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80d, GridUnitType.Pixel) });
            }

            for (int i = 0; i < presetModeCount; i++)
            {
                PresetModeTarget presetMode = presetModes[i];
                int row = firstPresetRow + i / 3;
                int column = i % 3 * 2;

                List<string> historyNames = new List<string>();
                foreach (HistoryModel history in histories)
                {
                    // A preset's choices are the histories recorded for that same preset index,
                    // except those whose source is SelfK.
                    if (history.IsPresetMode && history.PresetModeIndex == presetMode.PresetModeIndex && history.Source != AppointmentSource.SelfK)
                    {
                        historyNames.Add(history.HistoryName);
                    }
                }

                // The panel and combo box names end in the preset index, which is how
                // FindOsdModeComboBox finds them again from GetUpdateDict.
                StackPanel presetPanel = new StackPanel
                {
                    Orientation = Orientation.Vertical,
                    Name = "PresetModeStackPanel" + presetMode.PresetModeIndex.ToString(),
                    Margin = new Thickness(0d, 4d, 0d, 4d)
                };

                Grid headerGrid = new Grid
                {
                    Margin = new Thickness(0d, 4d, 0d, 4d),
                    Height = 20d
                };

                TextBlock nameText = new TextBlock
                {
                    Text = presetMode.PresetModeName,
                    Style = FindResource("ContentTextStyle") as Style,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center
                };

                string comboBoxName = "PresetModeComboBox" + presetMode.PresetModeIndex.ToString();
                ComboBox comboBox = new ComboBox
                {
                    Style = (Style)FindResource("DropDownStyle"),
                    Height = 36d,
                    Margin = new Thickness(0d, 0d, 0d, 4d),
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Top,
                    Name = comboBoxName
                };
                // Sets the preset name as the combo box's UI Automation name.
                AutomationProperties.SetName(comboBox, presetMode.PresetModeName);
                comboBox.ItemsSource = historyNames;

                // An index with no saved history leaves selectedHistory null, so the box starts
                // empty. The handler is attached only after this assignment, so building the grid
                // does not enable Apply.
                _setting.PresetModeSettingList.TryGetValue(presetMode.PresetModeIndex, out string selectedHistory);
                comboBox.SelectedValue = selectedHistory;
                comboBox.SelectionChanged += OsdModeComboBox_SelectionChanged;

                headerGrid.Children.Add(nameText);
                presetPanel.Children.Add(headerGrid);
                presetPanel.Children.Add(comboBox);
                Grid.SetColumn(presetPanel, column);
                Grid.SetRow(presetPanel, row);
                OsdProfileList_Grid.Children.Add(presetPanel);
            }

            // After every rebuild, Apply stays disabled until a preset selection changes.
            ApplyOsdModeButton.IsEnabled = false;
        }

        private void OsdModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ApplyOsdModeButton.IsEnabled = true;
        }

        /// <summary>
        /// Disables the button and shows the overlay while the modal reset dialog is open. On
        /// confirm, the selected indices go to the reset worker, whose completion handler
        /// re-enables the button; on cancel, the button and overlay are restored at once.
        /// </summary>
        private void OsdModeResetButton_Click(object sender, RoutedEventArgs e)
        {
            OsdModeResetButton.IsEnabled = false;
            _mainWindow?.ShowCalibratingFilter(true, "", false);

            PresetModeResetDialog dialog = new PresetModeResetDialog(_setting);
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();

            if (dialog.DialogResult.GetValueOrDefault())
            {
                // Announces that a display setting change has started;
                // ResetModeWorker_RunWorkerCompleted publishes the matching true.
                _messageCenter.Publish(this, new EventHandlerControlMessage(EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, false));
                List<int> selectedIndices = new List<int>();
                foreach (PresetModeItemViewModel item in dialog.PresetModeList)
                {
                    if (item.IsSelected)
                        selectedIndices.Add(item.ViewModel.PresetModeIndex);
                }
                _mainWindow?.ShowCalibratingFilter(true, "", true);
                _resetModeWorker.RunWorkerAsync(selectedIndices);
            }
            else
            {
                OsdModeResetButton.IsEnabled = true;
                _mainWindow?.ShowCalibratingFilter(false, "", false);
            }
        }

        /// <summary>
        /// The change dictionary is built here on the UI thread because it reads combo boxes; the
        /// worker then uses only the dictionary.
        /// </summary>
        private void ApplyOsdModeButton_Click(object sender, RoutedEventArgs e)
        {
            ApplyOsdModeButton.IsEnabled = false;
            _messageCenter.Publish(this, new EventHandlerControlMessage(EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, false));
            _mainWindow?.ShowCalibratingFilter(true, "", true);
            Dictionary<int, string> updates = GetUpdateDict();
            _applyOsdModeWorker.RunWorkerAsync(updates);
        }

        /// <summary>
        /// Unsubscribes the handler that Page_Loaded subscribes, keeping subscriptions paired
        /// across repeated loads, and releases the control only if it was initialised.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _logger.LogInformation("SettingPage Unloaded");
            _messageCenter.Unsubscribe<AIOTEventMessage>(AIOTEventHandler);
            if (_controlManager.IsInitial)
                _controlManager.ReleaseResource();
        }

        /// <summary>
        /// Declared async void because it is an event handler. The overlay shown here is hidden
        /// either by the connect completion handler or by the failure branch below.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _messageCenter.Subscribe<AIOTEventMessage>(AIOTEventHandler, true);
            _mainWindow = Window.GetWindow(this) as ZenviVelMainWindow;
            _mainWindow?.ShowCalibratingFilter(true, "", true);

            // The connect worker starts only after the control has been initialised. Otherwise the
            // page is shown as disconnected.
            bool initialized = await _controlManager.InitialCalibrateControl(_currentDisplay, _logger, 300, false, false, "SettingPage_Loaded");
            if (initialized)
            {
                _connectWorker.RunWorkerAsync();
            }
            else
            {
                ConnectionStatusTextBlock.Text = Resource.string_disconnected;
                ConnectionStatusTextBlock.Foreground = (SolidColorBrush)FindResource("ErrorStokeBrush");
                OsdModeResetButton.IsEnabled = false;
                _mainWindow?.ShowCalibratingFilter(false, "", false);
            }
        }

        /// <summary>
        /// Looks among the grid's direct children for a StackPanel named by the prefix and index,
        /// then inside it for the matching combo box. For example, preset index 5 looks for
        /// PresetModeStackPanel5 and PresetModeComboBox5. Returns null if either one is missing.
        /// </summary>
        private ComboBox FindOsdModeComboBox(bool isPresetMode, int modeIndex)
        {
            string panelName = (isPresetMode ? "PresetModeStackPanel" : "UserModeStackPanel") + modeIndex.ToString();
            string comboBoxName = (isPresetMode ? "PresetModeComboBox" : "UserModeComboBox") + modeIndex.ToString();

            foreach (object child in OsdProfileList_Grid.Children)
            {
                if (!(child is StackPanel panel) || !panel.Name.Equals(panelName))
                    continue;

                foreach (object panelChild in panel.Children)
                {
                    if (panelChild is ComboBox comboBox && comboBox.Name.Equals(comboBoxName))
                    {
                        return comboBox;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Called from UpdateOsdModes on the apply worker's thread. Mode keys 1, 2 and 20 map to
        /// the stored UserMode1, UserMode2 and UserMode3; if the stored name already equals
        /// historyName, the device is not touched and true is returned.
        /// </summary>
        private bool ApplyUserMode(int mode, string historyName)
        {
            _logger.LogInformation($"Apply User Mode : {mode} to {historyName}");

            if (_controlManager == null)
            {
                _logger.LogError("ControlManager is null");
                return false;
            }
            if (_controlManager.CalibrationControl == null)
            {
                _logger.LogError("CalibrationControl is null");
                return false;
            }

            switch (mode)
            {
                case 1:
                    if (_setting.UserMode1.Equals(historyName))
                    {
                        _logger.LogInformation("UserMode1 is already " + historyName);
                        return true;
                    }
                    break;
                case 2:
                    if (_setting.UserMode2.Equals(historyName))
                    {
                        _logger.LogInformation("UserMode2 is already " + historyName);
                        return true;
                    }
                    break;
                case 20:
                    if (_setting.UserMode3.Equals(historyName))
                    {
                        _logger.LogInformation("UserMode3 is already " + historyName);
                        return true;
                    }
                    break;
            }

            // On success the new name is stored for that mode and saved at once, so a later
            // failure in UpdateOsdModes keeps this change. Any other mode value is still passed to
            // ApplyUserMode, but nothing is stored for it.
            bool applied = _setting.ApplyUserMode(mode, historyName, _controlManager.CalibrationControl, _logger);
            if (applied)
            {
                switch (mode)
                {
                    case 1:
                        _setting.UserMode1 = historyName;
                        break;
                    case 2:
                        _setting.UserMode2 = historyName;
                        break;
                    case 20:
                        _setting.UserMode3 = historyName;
                        break;
                }
                _setting.SaveMonitorModel(_logger);
            }
            return applied;
        }

        /// <summary>
        /// Collects only changed selections: user modes under keys 1, 2 and 20, and presets under
        /// their own index. Example: a stored UserMode2 of "A" with its box on "B" adds 2 → "B",
        /// while an unchanged or empty box adds nothing.
        /// </summary>
        private Dictionary<int, string> GetUpdateDict()
        {
            Dictionary<int, string> updates = new Dictionary<int, string>();

            if (UserMode1ComboBox != null && UserMode1ComboBox.SelectedValue != null)
            {
                string userMode1 = UserMode1ComboBox.SelectedValue.ToString();
                if (_setting.UserMode1 != userMode1)
                    updates.Add(1, userMode1);
            }
            if (UserMode2ComboBox != null && UserMode2ComboBox.SelectedValue != null)
            {
                string userMode2 = UserMode2ComboBox.SelectedValue.ToString();
                if (_setting.UserMode2 != userMode2)
                    updates.Add(2, userMode2);
            }
            if (UserMode3ComboBox != null && UserMode3ComboBox.SelectedValue != null)
            {
                string userMode3 = UserMode3ComboBox.SelectedValue.ToString();
                if (_setting.UserMode3 != userMode3)
                    updates.Add(20, userMode3);
            }

            if (PresetModeHelper.PresetModeDictionary.ContainsKey(_setting.ModelName))
            {
                List<PresetModeTarget> presetModes = PresetModeHelper.PresetModeDictionary[_setting.ModelName];
                // Walks every preset index of the model, including ones not selectable in the app;
                // those have no combo box and are skipped by the null check.
                IEnumerable<int> presetModeIndices = presetModes.Select(presetMode => presetMode.PresetModeIndex);
                foreach (int presetModeIndex in presetModeIndices)
                {
                    ComboBox comboBox = FindOsdModeComboBox(true, presetModeIndex);
                    if (comboBox == null || comboBox.SelectedValue == null)
                        continue;

                    string selected = comboBox.SelectedValue.ToString();
                    // A preset with no saved entry counts as changed as soon as its box has a
                    // value.
                    if (_setting.PresetModeSettingList.ContainsKey(presetModeIndex) && _setting.PresetModeSettingList[presetModeIndex].Equals(selected))
                        continue;

                    updates.Add(presetModeIndex, selected);
                }
            }

            return updates;
        }

        /// <summary>
        /// Applies user modes 1, 2 and 20 in that order and returns false at the first failure.
        /// Each applied key is removed, so what remains are preset indices. Example: {1: "A", 7:
        /// "B", 9: "C"} applies user mode 1, then presets 7 and 9, with isLast true only for the
        /// last one.
        /// </summary>
        private bool UpdateOsdModes(Dictionary<int, string> list)
        {
            if (_controlManager == null || _controlManager.CalibrationControl == null)
                return false;

            if (list.ContainsKey(1))
            {
                if (!ApplyUserMode(1, list[1]))
                    return false;
                list.Remove(1);
            }
            if (list.ContainsKey(2))
            {
                if (!ApplyUserMode(2, list[2]))
                    return false;
                list.Remove(2);
            }
            if (list.ContainsKey(20))
            {
                if (!ApplyUserMode(20, list[20]))
                    return false;
                list.Remove(20);
            }

            // Presets are applied in the dictionary's enumeration order. Their selections are
            // written to PresetModeSettingList and saved only when every preset applied; a failure
            // midway returns without recording any of them.
            if (list.Count > 0)
            {
                List<KeyValuePair<int, string>> presetUpdates = list.ToList();
                for (int i = 0; i < presetUpdates.Count; i++)
                {
                    bool isLast = i == presetUpdates.Count - 1;
                    if (!_setting.ApplyPresetMode(presetUpdates[i].Key, presetUpdates[i].Value, _controlManager.CalibrationControl, _logger, isLast))
                        return false;
                }
                foreach (KeyValuePair<int, string> update in list)
                {
                    _setting.PresetModeSettingList[update.Key] = update.Value;
                }
                _setting.SaveMonitorModel(_logger);
            }
            return true;
        }

        /// <summary>
        /// OSDProfileLock locks both action buttons and shows the floating locked message. This is
        /// called after connect and on each device-twin update, so the lock can change while the
        /// page is open.
        /// </summary>
        private void UpdateLockStatus()
        {
            if (_setting.OSDProfileLock)
            {
                OsdModeResetButton.IsLocked = true;
                ApplyOsdModeButton.IsLocked = true;
                LockedMessageDialog.ShowFloatingDialog();
            }
            else
            {
                OsdModeResetButton.IsLocked = false;
                ApplyOsdModeButton.IsLocked = false;
            }
        }

        /// <summary>
        /// Needs the user-mode info read by the connect worker. The sending button selects user
        /// mode 1, 2 or 3 for the rename dialog, which works with the control and the settings
        /// directly.
        /// </summary>
        private void RenameUserModeButton_Click(object sender, RoutedEventArgs e)
        {
            if (_controlManager == null || _controlManager.CalibrationControl == null || _userModeInfo == null)
                return;

            int userMode;
            if (sender == RenameUserMode1Button)
                userMode = 1;
            else if (sender == RenameUserMode2Button)
                userMode = 2;
            else if (sender == RenameUserMode3Button)
                userMode = 3;
            else
                return;

            UserModeRenameDialog dialog = new UserModeRenameDialog(userMode, _setting, _controlManager.CalibrationControl, _userModeInfo.MaxRenameLength)
            {
                Owner = Window.GetWindow(this)
            };
            dialog.ShowDialog();

            // A true result refreshes the alias labels; any other result shows the rename-failed
            // message.
            if (dialog.DialogResult.GetValueOrDefault())
            {
                UpdateUserModeAlias();
            }
            else
            {
                MessageDialog errorDialog = new MessageDialog(false, null)
                {
                    Title = Resource.string_error,
                    Message = Resource.string_rename_failed,
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = Window.GetWindow(this)
                };
                errorDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Calls Refresh on the settings, then labels each user mode with its resource text
        /// followed by the alias in parentheses, or with the plain text when the alias is null. An
        /// empty alias still gets the parentheses.
        /// </summary>
        private void UpdateUserModeAlias()
        {
            _setting.Refresh();

            if (_setting.UserMode1Alias != null)
                UserMode1Text.Text = Resource.string_user_mode_1 + " (" + _setting.UserMode1Alias + ")";
            else
                UserMode1Text.Text = Resource.string_user_mode_1 ?? "";

            if (_setting.UserMode2Alias != null)
                UserMode2Text.Text = Resource.string_user_mode_2 + " (" + _setting.UserMode2Alias + ")";
            else
                UserMode2Text.Text = Resource.string_user_mode_2 ?? "";

            if (_setting.UserMode3Alias != null)
                UserMode3Text.Text = Resource.string_user_mode_3 + " (" + _setting.UserMode3Alias + ")";
            else
                UserMode3Text.Text = Resource.string_user_mode_3 ?? "";
        }
    }
}
