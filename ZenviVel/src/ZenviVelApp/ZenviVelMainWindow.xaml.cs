/*
 * Runs the application's main window. It hosts a content frame of pages, a side menu of radio
 * buttons and a display picker. The constructor subscribes six message handlers on the shared
 * message center, and Window_Closed removes the same six. Window_Loaded shows a busy overlay and
 * starts a background worker that checks the services and the saved login; its completion handler
 * shows any notices and removes the overlay. DisplayChangedMessage refills the display combo box,
 * whose selection handler sets up the menu for the chosen display. Menu pages change by checking a
 * radio button, which MenuRadioButtonChecked turns into a frame navigation, and
 * ConfirmLeaveCurrentProcedure guards any running procedure page.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.TaskScheduler;
using ZenviVel.Appointment;
using ZenviVel.CustomComponent;
using ZenviVel.Dialogs;
using ZenviVel.Extensions;
using ZenviVel.Language;
using ZenviVel.LiveUpdate;
using ZenviVel.Logger;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.Properties;
using ZenviVel.ZenviVelApp.Pages;
using ZenviVel.PelneZa;
using ZenviVel.UserCenter;
using ZenviVel.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Shell;
using System.Windows.Threading;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace ZenviVel.ZenviVelApp
{
    using PelneZaHelper = ZenviVel.PelneZa.PelneZaHelper;

    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class ZenviVelMainWindow : Window
    {
        // 產品系列
        public static string ProductSeries => "ProArt";

        // 應用程式名稱
        public static string AppName => "ProArt Calibration";

        private ILogger<ZenviVelMainWindow> _logger = null;

        /// <summary>
        /// Shared message bus. It is given to the constructor and passed on to most pages and
        /// dialogs this window creates, so they can publish page, filter and toast requests back to
        /// the handlers subscribed here.
        /// </summary>
        public IProArtMessageCenter MessageCenter { get; private set; }

        /// <summary>
        /// Replaced as a whole by each DisplayChangedMessage and used as the combo box ItemsSource,
        /// so HandleRequestPage and the selection handler search the same list the user sees.
        /// </summary>
        private List<IDisplayModel> _displayLists = new List<IDisplayModel>();

        /// <summary>
        /// Hides the toast once. ShowToaster sets its interval and starts it, and ToastTimer_Tick
        /// stops it again, so each toast restarts the countdown.
        /// </summary>
        private DispatcherTimer _toastTimer = null;

        /// <summary>
        /// Set by LoadedCustomizedTarget so that the next MenuRadioButtonChecked call clears it and
        /// skips navigation, leaving in place the page LoadedCustomizedTarget navigated to
        /// directly.
        /// </summary>
        private bool _loadCustomizedTargetFlag = false;

        /// <summary>
        /// Read and cleared by the title bar mouse handlers. When true, the next mouse move over
        /// the title restores the window under the cursor and starts a drag.
        /// </summary>
        private bool _restoreForDragMove = false;

        /// <summary>
        /// True while DisplayChangedUpdate applies a new display list. ConfirmLeaveCurrentProcedure
        /// returns false without a dialog while it is set.
        /// </summary>
        private bool _isDisplayChanged = false;

        /// <summary>
        /// isInitial lets the next combo box selection through without asking for confirmation; it
        /// starts true and is set again when the selected display is unplugged.
        /// isRejectDeviceChange swallows the one selection event caused by reverting a refused
        /// change. isUpdateSource swallows the event raised when ItemsSource is replaced.
        /// </summary>
        private bool isInitial = true, isRejectDeviceChange = false, isUpdateSource = false;

        /// <summary>
        /// Account whose ticket is checked at startup and which is handed to UserCenterPage.
        /// </summary>
        private UserCenter.BriveriaUser _loginUser = null;

        /// <summary>
        /// Started once from Window_Loaded. DoWork gathers InitialResult, and RunWorkerCompleted
        /// shows its notices on the UI thread.
        /// </summary>
        private BackgroundWorker _initialWorker = null;


        /// <summary>
        /// InitializeComponent must run first because the next line touches a named element. The
        /// worker handlers are attached here so they are in place before Window_Loaded starts the
        /// worker.
        /// </summary>
        public ZenviVelMainWindow(ILogger<ZenviVelMainWindow> logger, IProArtMessageCenter messgeCenter, UserCenter.BriveriaUser user)
        {
            InitializeComponent();
            // Gives the title text block this window as its binding source, so its bindings
            // resolve against members of this class.
            Title_TextBlock.DataContext = this;
            _logger = logger;
            _loginUser = user;

            _initialWorker = new BackgroundWorker();
            _initialWorker.DoWork += new DoWorkEventHandler(initialWorker_DoWork);
            _initialWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(initialWorker_RunWorkerCompleted);

            MessageCenter = messgeCenter;
            // Each Subscribe here has a matching Unsubscribe in Window_Closed. Handlers that touch
            // controls marshal onto the UI thread with Dispatcher.Invoke.
            MessageCenter.Subscribe<HITToolStatus>(HITToolStatusUpdate);
            MessageCenter.Subscribe<DisplayChangedMessage>(DisplayChangedUpdate, false);
            MessageCenter.Subscribe<DialogFilterMessage>(FilterMessageHandler);
            MessageCenter.Subscribe<ZenviVelPageMessage>(CalibrationPageHandler);
            MessageCenter.Subscribe<ProArtToastMessage>(ToastMessageHandler);
            MessageCenter.Subscribe<PelneZaStatus>(PelneZaStatusUpdate);
            // No interval is set here. ShowToaster sets one for each toast before starting the
            // timer.
            _toastTimer = new DispatcherTimer();
            _toastTimer.Tick += new EventHandler(ToastTimer_Tick);

            _logger.LogInformation("Start ZenviVel Main App");
        }

        /// <summary>
        /// Runs after DoWork returns. It shows startup notices one modal dialog at a time, so each
        /// waits for the one before it, and it finally removes the overlay that Window_Loaded put
        /// up.
        /// </summary>
        private void initialWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            DisplayConfigHelper.ExtendAllDisplay(_logger);
            InitialResult result = e.Result as InitialResult;
            if (result != null)
            {
                // Warns when the calibration service was reported offline at startup. Appointment
                // and some menu features depend on that service.
                if (!result.IsServiceOnline)
                {
                    var message = $"{Resource.string_calibration_service_offline}";
                    var dialog = new MessageDialog()
                    {
                        Title = Resource.string_notice,
                        Message = message,
                        ButtonType = MessageBoxButton.OK,
                        Owner = this
                    };
                    dialog.ShowDialog();
                }
                // A separate notice follows when the lamp array service was found running. Both
                // dialogs can appear one after the other.
                if (result.IsLampArrayServiceRunning)
                {
                    var message = $"{Resource.string_lamparray_detected}";
                    var dialog = new MessageDialog()
                    {
                        Title = Resource.string_notice,
                        Message = message,
                        ButtonType = MessageBoxButton.OK,
                        Owner = this
                    };
                    dialog.ShowDialog();
                }
            }
            // Reminder dialog with a check box. Ticking it stores false in the config, so the
            // reminder is not shown on later starts.
            if (AppConfigHelper.HDRReminder)
            {
                var dialog = new MessageDialog(true, MessageCenter)
                {
                    Title = Resource.string_notice,
                    Message = Resource.string_notice_before_calibration,
                    ButtonType = MessageBoxButton.OK,
                    Owner = this
                };
                dialog.ShowDialog();
                if (dialog.IsChecked)
                {
                    AppConfigHelper.HDRReminder = false;
                }
            }

            // With no display selected yet, the target page opens with an empty model and serial,
            // and software calibration is hidden because it needs a concrete display.
            if (GetCurrentDisplayModel() == null)
            {
                GoToCalibrationTargetPage();
                SoftwareColorCalibrationRadioButton.Visibility = Visibility.Collapsed;
            }
            // Clears the overlay and loading image shown by Window_Loaded.
            ShowCalibratingFilter(false, "", false);
        }

        /// <summary>
        /// Worker body. The two probe results are stored in e.Result before the first await, so
        /// they are already in place when the handler yields to its caller. The ticket check that
        /// follows needs network calls and may clear the saved login.
        /// </summary>
        private async void initialWorker_DoWork(object sender, DoWorkEventArgs e)//初始動作dowork
        {
            InitialResult result = new InitialResult();
            result.IsServiceOnline = PelneZaHelper.Instance.IsServiceOnline;
            result.IsLampArrayServiceRunning = LampArrayMonitor.IsLampArrayRunning();
            _logger.LogInformation("Check LampArrayService at app startup. LampArrayStatus : {Status}", result.IsLampArrayServiceRunning ? "Running" : "Stop");
            _logger.LogInformation("Check CalibrationService at app startup. CalibrationService : {Status}", PelneZaHelper.Instance.IsServiceOnline ? "Online" : "Offline");
            e.Result = result;
            //加入CheckTicket來驗證是否是執行時間
            try
            {
                // In mass deploy mode the user is only refreshed; no region or ticket check is
                // done.
                if (AppConfigHelper.MassDepolyFlag)
                {
                    _loginUser.Refresh();
                }
                else 
                {
                    // Only a logged-in user, one with a customer ID, has a ticket to verify.
                    if (!string.IsNullOrEmpty(_loginUser.CustId))
                    {
                        var isCNRegion = await GeoLocationChecker.CheckIsLocatedCN(_logger);
                        // Compares the saved account region with the detected location. For
                        // example, a Global account seen from a CN location, or a CN account seen
                        // elsewhere, is only logged; the saved region is still used below.
                        if (AppConfigHelper.AccountRegion == AccountRegion.Global && isCNRegion || AppConfigHelper.AccountRegion == AccountRegion.CN && !isCNRegion)
                        {
                            _logger.LogInformation("Login region is different from current region");
                        }
                        AccountHelper.Instance.CurrentRegion = AppConfigHelper.AccountRegion;
                        // Asks the account service whether the saved ticket is still valid for the
                        // region set on the line above.
                        bool isTicketAvailable = await AccountHelper.Instance.CheckTicket(_loginUser.Ticket, _logger);
                        if (!isTicketAvailable)
                        {
                            // Local login data is wiped only after the server confirms the ticket
                            // was erased; if erasing fails the saved settings are kept and only an
                            // error is logged.
                            if (await AccountHelper.Instance.EraseTicket(_loginUser.Ticket, _logger))
                            {
                                // Resets every stored account field to its logged-out value,
                                // including privacy consent and a Global region.
                                AppConfigHelper.Ticket = String.Empty;
                                AppConfigHelper.Email = String.Empty;
                                AppConfigHelper.CusID = String.Empty;
                                AppConfigHelper.UserName = String.Empty;
                                AppConfigHelper.IdToken = String.Empty;
                                AppConfigHelper.RefreshToken = String.Empty;
                                AppConfigHelper.PrivacyPolicyAgreement = false;
                                AppConfigHelper.AccountRegion = AccountRegion.Global;

                                // Refresh reloads the user so it reflects the cleared settings
                                // before the appointments are removed.
                                _loginUser.Refresh();
                                var cloudAppointments = AppointmentHelper.GetCloudAppointments(null);
                                // Each cloud appointment is removed both from the task scheduler
                                // and from the appointment store, by the same ID, so neither is
                                // left with a scheduled job or record.
                                foreach (var id in cloudAppointments.Select(cloudAppo => cloudAppo.ID))
                                {
                                    await TaskSchedulerHelper.Instance.RemoveCloudAppointment(id);
                                    await AppointmentHelper.RemoveCloudAppointment(id);
                                }
                                // Tells subscribers that the user has been logged out.
                                MessageCenter.Publish(this, new AIOTEventMessage() { Event = AIOTEventMessage.AIOTEvent.UserLogout });
                            }
                            else
                            {
                                _logger.LogError("Logout failed. Keep settings");
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the ticket check leaves the stored login as it was.
                _logger.LogError(ex, "Check ticket failed, Keep old setting");
            }
        }


        #region ==================== Subscrbe Message ====================
        /// <summary>
        /// Toasts can be published from any thread, so the toast is shown through the window
        /// dispatcher.
        /// </summary>
        private void ToastMessageHandler(ProArtMessage<ProArtToastMessage> message)
        {
            Dispatcher.Invoke(() =>
            {
                // The display time is converted to whole milliseconds; for example 2.5 seconds
                // becomes 2500, and ShowToaster adds its own margin to that.
                ShowToaster(message.Message.Messsage, (uint)message.Message.DisplayTime.TotalMilliseconds);
            });
        }

        /// <summary>
        /// The appointment button depends on the service being online, so each status message
        /// recomputes it on the UI thread.
        /// </summary>
        private void PelneZaStatusUpdate(ProArtMessage<PelneZaStatus> message)
        {
            Dispatcher.Invoke(() =>
            {
                AppointmentButton.IsEnabled = CheckAppointmentEnable();
            });
        }

        #endregion ==================== Subscrbe Message ====================

        #region ==================== Public Methods ====================

        /// <summary>
        /// Publishes a status saying the tool is free, with this window as the source.
        /// </summary>
        public void SendMessage()
        {
            MessageCenter.Publish(this, new HITToolStatus() { isFree = true });
        }

        /// <summary>
        /// Sets the text, makes the border visible and runs the show animation. The timer then
        /// hides it after the requested time plus a fixed margin.
        /// </summary>
        public void ShowToaster(string message, uint duration)
        {
            ToastTextBlock.Text = message;
            ToastBorder.Visibility = Visibility.Visible;
            Storyboard showStoryboard = Resources["ToastShowAnime"] as Storyboard;
            BeginStoryboard(showStoryboard);

            // The interval is the duration plus 2000 ms; for a 3000 ms toast the hide fires after
            // 5000 ms.
            _toastTimer.Interval = TimeSpan.FromMilliseconds(duration + 2000);
            _toastTimer.Start();

        }

        /// <summary>
        /// Opens the user mode target page with a preselected target name. The flag stops the radio
        /// button's Checked handling from replacing this page with the default target page.
        /// </summary>
        public void LoadedCustomizedTarget(string targetName)
        {
            _loadCustomizedTargetFlag = true;
            ColorCalibrationRadioButton.IsChecked = true;
            var currentDisplay = DisplayListComboBox.SelectedItem as IDisplayModel;
            // With no display, the page gets an empty model name and serial.
            if (currentDisplay == null) ContentFrame.Navigate(new UserModeTargetPage("", "", MessageCenter, _logger, 1, targetName));
            else ContentFrame.Navigate(new UserModeTargetPage(currentDisplay.ModelName, currentDisplay.SerialNumber, MessageCenter, _logger, 1, targetName));
        }

        /// <summary>
        /// Opens the calibration start page that fits the selected display. If the matching menu
        /// button is not checked, checking it raises its Checked event and MenuRadioButtonChecked
        /// navigates; WPF raises no Checked event for a button already checked, so in that case
        /// this method navigates itself.
        /// </summary>
        public void GoToCalibrationTargetPage()
        {
            var currentDisplay = DisplayListComboBox.SelectedItem as IDisplayModel;
            if (currentDisplay == null)
            {
                ColorCalibrationRadioButton.IsChecked = true;
                ContentFrame.Navigate(new UserModeTargetPage("", "", MessageCenter, _logger,1));
            }
            else
            {
                // These three support types use software calibration. Every other type, including
                // the two BRIVERIA_PA types, uses the colour calibration path.
                switch (DisplaySupportHelper.GetCalibrationSupportType(currentDisplay.ModelName))
                {
                    case DisplaySupportHelper.DDCSupportType.BRIVERIA_PAVSeriesSupportDDC:
                    case DisplaySupportHelper.DDCSupportType.BRIVERIA_PAVSeriesNonSupportDDC:
                    case DisplaySupportHelper.DDCSupportType.ThirdParty:
                        if (!SoftwareColorCalibrationRadioButton.IsChecked.GetValueOrDefault())
                        {
                            SoftwareColorCalibrationRadioButton.IsChecked = true;
                        }
                        else
                        {
                            ContentFrame.Navigate(new SoftwareCalibrationIntroPage(currentDisplay, MessageCenter, _logger));
                        }
                        break;
                    default:
                        if (!ColorCalibrationRadioButton.IsChecked.GetValueOrDefault())
                        {
                            ColorCalibrationRadioButton.IsChecked = true;
                        }
                        else
                        {
                            // Displays with preset mode support get the preset target page; the
                            // others get the user mode target page.
                            if (DisplaySupportHelper.IsSupportPresetMode(currentDisplay.ModelName))
                            {
                                ContentFrame.Navigate(new PresetModeTargetPage(currentDisplay.ModelName, currentDisplay.SerialNumber, MessageCenter, _logger));
                            }
                            else
                            {
                                ContentFrame.Navigate(new UserModeTargetPage(currentDisplay.ModelName, currentDisplay.SerialNumber, MessageCenter, _logger, 1));
                            }
                        }
                        break;
                }

                // Drops the frame history so the back stack does not grow as menu pages change.
                ClearFrame();
            }
        }

        /// <summary>
        /// Without a display the target page opens instead, because history needs a display.
        /// Otherwise checking the radio button lets MenuRadioButtonChecked open the history page.
        /// </summary>
        public void GoToHistroyPage()
        {
            var currentDisplay = DisplayListComboBox.SelectedItem as IDisplayModel;
            if (currentDisplay == null)
            {
                ContentFrame.Navigate(new UserModeTargetPage("", "", MessageCenter, _logger, 1));
            }
            else
            {
                HistoryRadioButton.IsChecked = true;
            }

            ClearFrame();
        }

        /// <summary>
        /// Same pattern as GoToHistroyPage, with the appointment button.
        /// </summary>
        public void GoToAppointmentPage()
        {
            var currentDisplay = DisplayListComboBox.SelectedItem as IDisplayModel;
            if (currentDisplay == null)
            {
                ContentFrame.Navigate(new UserModeTargetPage("", "", MessageCenter, _logger, 1));
            }
            else
            {
                AppointmentButton.IsChecked = true;
            }

            ClearFrame();
        }

        /// <summary>
        /// The correlation page is opened directly here rather than through its radio button, so
        /// the menu selection is not changed.
        /// </summary>
        public void GoToCorrelationStartPage()
        {
            var currentDisplay = DisplayListComboBox.SelectedItem as IDisplayModel;
            if (currentDisplay == null)
            {
                ContentFrame.Navigate(new UserModeTargetPage("", "", MessageCenter, _logger, 1));
            }
            else
            {
                ContentFrame.Navigate(new CorrelationProcedurePage(currentDisplay.ModelName, currentDisplay.SerialNumber, MessageCenter, _logger));
                ClearFrame();
            }
        }


        #endregion ==================== Public Methods ====================

        #region ==================== Private Methods ====================

        /// <summary>
        /// Plays the hide animation, collapses the border and stops the timer, so each toast hides
        /// once.
        /// </summary>
        private void ToastTimer_Tick(object sender, EventArgs e)
        {
            BeginStoryboard(Resources["ToastHideAnime"] as Storyboard);
            ToastBorder.Visibility = Visibility.Collapsed;

            _toastTimer.Stop();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Lets the user move the window by dragging the title area.
        /// </summary>
        private void TitleGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Writes the message source to the console; the status contents are not used.
        /// </summary>
        private void HITToolStatusUpdate(ProArtMessage<HITToolStatus> message)
        {
            Console.WriteLine(message.Source.ToString());
        }

        /// <summary>
        /// Called from the message center, possibly off the UI thread. It stores and logs the new
        /// list, then updates the combo box on the UI thread.
        /// </summary>
        private void DisplayChangedUpdate(ProArtMessage<DisplayChangedMessage> message)
        {
            _displayLists = message.Message.CurrentList;
            foreach (var item in _displayLists)
            {
                var rect = item.GetDisplayArea();
                _logger.LogInformation("{DisplayName} at {Left}, {Top}", item.ModelName, rect.Left, rect.Top);
            }

            _isDisplayChanged = true;
            Dispatcher.Invoke(() =>
            {
                var current=DisplayListComboBox.SelectedItem as IDisplayModel;
                // If the selected display was unplugged, the next selection is treated as initial,
                // so it skips the leave-procedure prompt and sets up the menu from scratch.
                if (message.Message.RemoveItems.Contains(DisplayListComboBox.SelectedItem))
                {
                    Console.WriteLine("remove select");
                    _isDisplayChanged = false;
                    isInitial = true;
                }
                // Replacing an existing source can raise a SelectionChanged that is not a user
                // choice, so the flag makes the handler ignore that one event.
                if(DisplayListComboBox.ItemsSource != null)
                {
                    isUpdateSource = true;
                }
                DisplayListComboBox.ItemsSource = _displayLists;
                //如果原本選到的螢幕存在，維持目前的螢幕
                var currentContained = _displayLists.Find(item => item.SerialNumber.Equals(current?.SerialNumber));
                if (currentContained != null)
                {
                    DisplayListComboBox.SelectedItem = currentContained;
                }
                else if(_displayLists.Count != 0)
                {
                    _isDisplayChanged = false;
                    var index = 0;
                    for (var i = 0; i < _displayLists.Count; i++)
                    {
                        var supportType = DisplaySupportHelper.GetCalibrationSupportType(_displayLists[i].ModelName);
                        if (supportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PANonSupportDDC || supportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PASupportDDC)
                        {
                            index = i;
                            break;
                        }
                    }
                    DisplayListComboBox.SelectedIndex = index;
                }
            });
            // Cleared once the UI thread has applied the list, because Dispatcher.Invoke waits for
            // the delegate to finish.
            _isDisplayChanged = false;
        }

        /// <summary>
        /// Removes each subscription added in the constructor, so the message center no longer
        /// calls this closed window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            MessageCenter.Unsubscribe<HITToolStatus>(HITToolStatusUpdate);
            MessageCenter.Unsubscribe<DisplayChangedMessage>(DisplayChangedUpdate);
            MessageCenter.Unsubscribe<DialogFilterMessage>(FilterMessageHandler);
            MessageCenter.Unsubscribe<ZenviVelPageMessage>(CalibrationPageHandler);
            MessageCenter.Unsubscribe<ProArtToastMessage>(ToastMessageHandler);
            MessageCenter.Unsubscribe<PelneZaStatus>(PelneZaStatusUpdate);
        }

        private void NormalWindowButton_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion ==================== Private Methods ====================

        /// <summary>
        /// Handles display changes from the user and from code. Events caused by replacing the list
        /// or by reverting a refused change are swallowed by flags. After the first selection,
        /// moving away from a display that is still in the list requires confirmation. The handler
        /// then checks admin needs and sets up the menu.
        /// </summary>
        private async void DisplayListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The event came from replacing ItemsSource in DisplayChangedUpdate; it is consumed
            // once and ignored.
            if (isUpdateSource)
            {
                isUpdateSource = false;
                return;
            }
            var currentDisplay = DisplayListComboBox.SelectedItem as IDisplayModel;
            // The event came from the revert below; it is consumed once so the revert is not
            // handled as a new choice.
            if (isRejectDeviceChange)
            {
                isRejectDeviceChange = false;
                return;
            }
            if (!isInitial)
            {
                if (e.RemovedItems.Count > 0)
                {
                    // The previous display is still connected, so leaving it is a user choice that
                    // may end a running procedure.
                    if (_displayLists.Contains(e.RemovedItems[0]))
                    {
                        if (!ConfirmLeaveCurrentProcedure())
                        {
                            isRejectDeviceChange = true;
                            // Puts the old selection back; the flag set above makes the event this
                            // raises return early.
                            DisplayListComboBox.SelectedItem = e.RemovedItems[0];
                            return;
                        }
                    }
                    else
                    {
                        // The previous display is no longer in the list, so the first display is
                        // selected; this re-enters the handler, which does the setup.
                        if (_displayLists.Count > 0)
                        {
                            DisplayListComboBox.SelectedIndex = 0;
                            return;
                        }
                    }
                }
                else
                {
                    // A change with no removed item after start-up is ignored.
                    return;
                }
            }
            // From here on, later selections go through the confirmation rules above.
            isInitial = false;
            
            if (currentDisplay != null)
            {
                //check OtherBrand Support Status
                if (DisplaySupportHelper.IsRequireAdmin(currentDisplay.ModelName))
                {
                    //Check if application is now running as admin 
                    //if not, show a MessageDialog for user to determine whether run as admin
                    if (!AdminHelper.IsRunAsAdministrator())
                    {
                        // Asks whether to restart elevated, because this display model needs
                        // administrator rights.
                        var dialog = new MessageDialog()
                        {
                            Title = Resource.string_notice,
                            Message = string.Format(Resource.string_require_admin_privilege, currentDisplay.ModelName),
                            ButtonType = MessageBoxButton.YesNo,
                            PositiveText = Resource.string_yes,
                            NegativeText = Resource.string_no,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };
                        if (!dialog.ShowDialog().GetValueOrDefault())
                        {
                            // Declined: goes back to the previous display if there was one and
                            // skips the menu setup.
                            if (e.RemovedItems.Count > 0)
                            {
                                DisplayListComboBox.SelectedItem = e.RemovedItems[0];
                            }
                            return;
                        }
                        else
                        {
                            //restart CalibrationApp as administrator
                            var result = await PelneZaHelper.Instance.RestartAppWithAdmin();
                            // Shuts down only when the elevated restart reported success;
                            // otherwise setup continues in this instance.
                            if (result)
                            {
                                Application.Current.Shutdown();
                            }
                        }
                    }
                }
                // BRIVERIA_PA displays use colour calibration and get settings. Other displays use
                // software calibration and have settings disabled. In both branches the page opens
                // either directly or through the Checked event of the radio button.
                var currentSupportType = DisplaySupportHelper.GetCalibrationSupportType(currentDisplay.ModelName);
                if (currentSupportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PASupportDDC || currentSupportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PANonSupportDDC)
                {
                    ColorCalibrationRadioButton.Visibility = Visibility.Visible;
                    SoftwareColorCalibrationRadioButton.Visibility = Visibility.Collapsed;
                    SettingsRadioButton.IsEnabled = true;
                    AppointmentButton.IsEnabled = CheckAppointmentEnable();
                    if (ColorCalibrationRadioButton.IsChecked.GetValueOrDefault())
                    {
                        GoToCalibrationTargetPage();
                    }
                    else
                    {
                        ColorCalibrationRadioButton.IsChecked = true;
                    }
                }
                else
                {
                    ColorCalibrationRadioButton.Visibility = Visibility.Collapsed;
                    SoftwareColorCalibrationRadioButton.Visibility = Visibility.Visible;
                    AppointmentButton.IsEnabled = CheckAppointmentEnable();
                    SettingsRadioButton.IsEnabled = false;
                    if (SoftwareColorCalibrationRadioButton.IsChecked.GetValueOrDefault())
                    {
                        GoToCalibrationTargetPage();
                    }
                    else
                    {
                        SoftwareColorCalibrationRadioButton.IsChecked = true;
                    }
                }

                // Correlation is available only for displays that report an embedded sensor
                // position.
                if (DisplaySupportHelper.GetEmbeddedSensorSupport(currentDisplay.ModelName) != DisplaySupportHelper.EmbeddedSensorPosition.NotSupport)
                {
                    ColorCorrelationRadioButton.IsEnabled = true;
                }
                else
                {
                    ColorCorrelationRadioButton.IsEnabled = false;
                }
            }
            else
            {
                ColorCorrelationRadioButton.IsEnabled = false;
                SoftwareColorCalibrationRadioButton.Visibility = Visibility.Collapsed;
                if (ColorCalibrationRadioButton.IsChecked.GetValueOrDefault())
                {
                    GoToCalibrationTargetPage();
                }
                else
                {
                    ColorCalibrationRadioButton.IsChecked = true;
                }
            }
            // Publishes the selection, which may be null, so other code that reads the current
            // model sees the same display.
            AppEventManager.Instance.CurrentModel = currentDisplay;
        }


        private void MiniumWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void MaxiumWindowButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Closes only if no running procedure is abandoned, or the user agrees to end it.
        /// </summary>
        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            if (ConfirmLeaveCurrentProcedure())
            {
                Close();
            }

        }

        /// <summary>
        /// Runs the loading animation only while the loading image is visible, so it is not left
        /// playing while hidden.
        /// </summary>
        private void Image_Loading_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Storyboard loadingStoryboard = Resources["LoadingAnime"] as Storyboard;
            if (loadingStoryboard != null)
            {
                if ((bool)e.NewValue)
                {
                    loadingStoryboard.Begin();
                }
                else
                {
                    loadingStoryboard.Stop();
                }
            }
        }

        /// <summary>
        /// Shared Checked handler of the menu radio buttons. It maps the sender to a page,
        /// navigates the frame and clears the history. Pages that need a display return when none
        /// is selected.
        /// </summary>
        private async void MenuRadioButtonChecked(object sender, RoutedEventArgs e)
        {
            // LoadedCustomizedTarget has already navigated, so this one event only clears the
            // flag.
            if (_loadCustomizedTargetFlag)
            {
                _loadCustomizedTargetFlag = false;
            }
            else
            {
                var currentDisplay = DisplayListComboBox.SelectedItem as IDisplayModel;
                if (sender.Equals(ColorCalibrationRadioButton))
                {
                    GoToCalibrationTargetPage();
                    ClearFrame();
                }
                else if (sender.Equals(SoftwareColorCalibrationRadioButton))
                {
                    // Unlike the branches below, this one also navigates when no display is
                    // selected and passes null to the page.
                    ContentFrame.Navigate(new SoftwareCalibrationIntroPage(currentDisplay, MessageCenter, _logger));
                    ClearFrame();
                }
                else if (sender.Equals(CustomizedTargetRadioButton))
                {
                    if (currentDisplay == null)
                        return;
                    ContentFrame.Navigate(new CustomizedTargetPage(currentDisplay.ModelName, currentDisplay.SerialNumber, MessageCenter, _logger));
                    ClearFrame();
                }
                else if (sender.Equals(HistoryRadioButton))
                {
                    if (currentDisplay == null)
                    {
                        return;
                    }
                    ContentFrame.Navigate(new HistoryPage(currentDisplay, MessageCenter, _logger));
                    ClearFrame();
                }
                else if (sender.Equals(AppointmentButton))
                {
                    if (currentDisplay == null)
                    {
                        return;
                    }

                    ContentFrame.Navigate(new AppointmentPage(currentDisplay, MessageCenter, _logger));
                    ClearFrame();
                }
                else if (sender.Equals(SettingsRadioButton))
                {
                    if (currentDisplay == null)
                    {
                        return;
                    }

                    ContentFrame.Navigate(new SettingPage(currentDisplay, _logger, MessageCenter));
                    ClearFrame();
                }
                else if (sender.Equals(ColorCorrelationRadioButton))
                {
                    if (currentDisplay == null)
                    {
                        return;
                    }
                    ContentFrame.Navigate(new CorrelationProcedurePage(currentDisplay.ModelName, currentDisplay.SerialNumber, MessageCenter, _logger));
                    ClearFrame();
                }
                else if (sender.Equals(CloudManagerRadioButton))
                {
                    // Cloud management does not depend on a display; it gets the mass deploy flag
                    // instead.
                    ContentFrame.Navigate(new CloudManagementPage(MessageCenter, _logger, AppConfigHelper.MassDepolyFlag));
                    ClearFrame();
                }

                else if (sender.Equals(UserCenterRadioButton))
                {
                    ContentFrame.Navigate(new UserCenterPage(_loginUser, MessageCenter,_logger));
                    ClearFrame();

                }
                else if (sender.Equals(AboutButton))
                {
                    // The about page also opens without a display and may receive null.
                    ContentFrame.Navigate(new AboutPage(MessageCenter, _logger, currentDisplay));
                    ClearFrame();

                }
            }
        }

        /// <summary>
        /// Removes every back entry from the frame journal. It returns early when there is neither
        /// a back nor a forward entry, since there is nothing to remove.
        /// </summary>
        private void ClearFrame()
        {
            if (!ContentFrame.CanGoBack && !ContentFrame.CanGoForward) return;
            JournalEntry lastEntry = ContentFrame.RemoveBackEntry();
            while (lastEntry != null)
                lastEntry = ContentFrame.RemoveBackEntry();
        }

        /// <summary>
        /// Covers the window with the overlay and loading image until RunWorkerCompleted removes
        /// it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)//第一次loadWindow
        {
            ShowCalibratingFilter(true, "", true);
            _initialWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Shows or hides the full window overlay. The loading image is shown only when both
        /// visible and loadingAnime are true; hiding always collapses both the image and the
        /// overlay.
        /// </summary>
        public void ShowCalibratingFilter(bool visible, string text, bool loadingAnime=false)
        {
            if (visible)
            {
                TextBlock_Calibrating.Text = text;
                UserControl_Calibrating.Visibility = Visibility.Visible;
                if (loadingAnime)
                {
                    Image_Loading.Visibility = Visibility.Visible;
                }
                else
                {
                    Image_Loading.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                TextBlock_Calibrating.Text = text;
                Image_Loading.Visibility = Visibility.Collapsed;
                UserControl_Calibrating.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Null when the combo box has no selection or its list is empty.
        /// </summary>
        public IDisplayModel GetCurrentDisplayModel()
        {
            return DisplayListComboBox.SelectedItem as IDisplayModel;
        }

        /// <summary>
        /// This method tries to select the display with the given serial; an empty serial (the tray
        /// menu) means the display already selected. If none matches and nothing is selected yet,
        /// the first display is selected. If none matches and a display is already selected, or
        /// the list is empty, it lands on colour calibration and ignores the requested page.
        /// </summary>
        public void HandleRequestPage(string serialNumber, ZenviVelPageMessage.PageIndex pageIndex)
        {
            // Example: an empty serial with display 0 selected counts as found and keeps that
            // display; an empty serial with no selection is not found.
            bool found = string.IsNullOrEmpty(serialNumber) && DisplayListComboBox.SelectedIndex >= 0;
            if (!string.IsNullOrEmpty(serialNumber))
            {
                foreach (var display in _displayLists)
                {
                    if (display.SerialNumber.Equals(serialNumber))
                    {
                        DisplayListComboBox.SelectedItem = display;
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                // Only the case with items but no selection is fixed by picking the first display;
                // otherwise the request falls back to colour calibration and the page index is
                // ignored.
                if (DisplayListComboBox.Items.Count > 0 && DisplayListComboBox.SelectedIndex < 0)
                {
                    DisplayListComboBox.SelectedIndex = 0;
                }
                else
                {
                    ColorCalibrationRadioButton.IsChecked = true;
                    return;
                }
            }
            // Values not listed leave the menu unchanged. Unlike CalibrationPageHandler, this
            // switch also handles CloudManager and asks for no confirmation.
            switch (pageIndex)
            {
                case ZenviVelPageMessage.PageIndex.ColorCalibration:
                    ColorCalibrationRadioButton.IsChecked = true;
                    break;
                case ZenviVelPageMessage.PageIndex.CustomizedTarget:
                    CustomizedTargetRadioButton.IsChecked = true;
                    break;
                case ZenviVelPageMessage.PageIndex.History:
                    HistoryRadioButton.IsChecked = true;
                    break;
                case ZenviVelPageMessage.PageIndex.Appointment:
                    AppointmentButton.IsChecked = true;
                    break;
                case ZenviVelPageMessage.PageIndex.Setting:
                    SettingsRadioButton.IsChecked = true;
                    break;
                case ZenviVelPageMessage.PageIndex.SensorCorrelation:
                    ColorCorrelationRadioButton.IsChecked = true;
                    break;
                case ZenviVelPageMessage.PageIndex.CloudManager:
                    CloudManagerRadioButton.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// return true if the operation can go through
        /// </summary>
        /// <returns></returns>
        private bool ConfirmLeaveCurrentProcedure()
        {
            if (_isDisplayChanged)
            {
                return false;
            }
            else if (ContentFrame.Content is CalibrationProcedurePage
            || ContentFrame.Content is AppointmentProcedurePage
            || ContentFrame.Content is SoftwareCalibrationProcedurePage)
            {
                ShowCalibratingFilter(true, "", false);

                var dialog = new MessageDialog(MessageCenter)
                {
                    Title = Resource.string_notice,
                    Message = Resource.string_confirm_end_calibrate_process,
                    ButtonType = MessageBoxButton.YesNo,
                    PositiveText = Resource.string_yes,
                    NegativeText = Resource.string_no,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();

                ShowCalibratingFilter(false, "", false);
                // A closed dialog gives a null result, which counts as No.
                return dialog.DialogResult.GetValueOrDefault();
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Runs before the radio button changes. With no display it shows a notice and marks the
        /// event handled, so the button is not checked and no navigation happens; the same happens
        /// when the user refuses to leave a procedure.
        /// </summary>
        private void MenuRadioButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var currentDisplay = DisplayListComboBox.SelectedItem as IDisplayModel;
            if (currentDisplay== null)
            {
                var dialog = new MessageDialog(MessageCenter)
                {
                    Title = Resource.string_notice,
                    Message = string.Format(Resource.string_connect_proart_monitor, ProductSeries),
                    ButtonType = MessageBoxButton.OK,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
                e.Handled = true;
                return;
            }
            if (!ConfirmLeaveCurrentProcedure())
            {
                e.Handled = true;
                return;
            }

            var senderRadioButton = sender as RadioButton;
            if (senderRadioButton != null)
            {
                // Checks the button here so that navigation happens through MenuRadioButtonChecked
                // after confirmation.
                senderRadioButton.IsChecked = true;
            }
        }

        /// <summary>
        /// After confirmation, reopens the calibration start page if colour calibration is the
        /// current menu.
        /// </summary>
        private void ShowAboutButton_Click(object sender, RoutedEventArgs e)
        {
            if (ConfirmLeaveCurrentProcedure())
            {
                if (ColorCalibrationRadioButton.IsChecked.GetValueOrDefault())
                {
                    GoToCalibrationTargetPage();
                }
            }
        }

        /// <summary>
        /// Archives the logs to a zip on the desktop, named with a timestamp to the second, and
        /// reports the path or a failure.
        /// </summary>
        private void ArchiveLogButton_Click(object sender, RoutedEventArgs e)
        {
            ShowCalibratingFilter(true, "", false);

            // Lets the overlay render before the archive call blocks the UI thread.
            System.Windows.Forms.Application.DoEvents();
            var tempFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), $"archivedLog_{DateTimeOffset.Now.ToString("yyyyMMddHHmmss")}.zip");

            if (SystemInfoLogger.AchieveLog(tempFileName, _logger))
            {
                var dialog = new MessageDialog(MessageCenter)
                {
                    Title = Resource.string_notice,
                    Message = $"Export log: {tempFileName}",
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
            }
            else
            {
                var dialog = new MessageDialog(MessageCenter)
                {
                    Title = Resource.string_error,
                    Message = "Export log failed.",
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
            }
            ShowCalibratingFilter(false, "", false);
        }

        /// <summary>
        /// Runs the update check; the result is not used here.
        /// </summary>
        private async void CheckUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            await CheckUpdate();
        }

        /// <summary>
        /// Opens the download dialog for the critical update held by the update helper. Any
        /// exception is logged and shown as an update failure.
        /// </summary>
        private void CriticalUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DownloadUpdateDialog downloadUpdate = new DownloadUpdateDialog(LiveUpdateHelper.Instance.CriticalUpdate, this._logger);
                downloadUpdate.ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "CriticalUpdateButton_Click");
                var dialog = new MessageDialog(MessageCenter)
                {
                    Title = Resource.string_error,
                    Message = Resource.string_update_failed,
                    ButtonType = MessageBoxButton.OK,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Same as CriticalUpdateButton_Click, with the optional update.
        /// </summary>
        private void OptionalUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DownloadUpdateDialog downloadUpdate = new DownloadUpdateDialog(LiveUpdateHelper.Instance.OptionalUpdate, this._logger);
                downloadUpdate.ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "OptionalUpdateButton_Click");
                var dialog = new MessageDialog(MessageCenter)
                {
                    Title = Resource.string_error,
                    Message = Resource.string_update_failed,
                    ButtonType = MessageBoxButton.OK,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the sensor tutorial only when a display is selected.
        /// </summary>
        private void SensorTutorialButton_Click(object sender, RoutedEventArgs e)
        {
            var currentDisplay = DisplayListComboBox.SelectedItem as IDisplayModel;
            if (currentDisplay != null)
            {
                var dialog = new SensorTutorialWindow(currentDisplay, null, _logger);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Handles page requests from other parts of the app on the UI thread. The page changes
        /// only if leaving the current procedure is confirmed.
        /// </summary>
        private void CalibrationPageHandler(ProArtMessage<ZenviVelPageMessage> payload)
        {
            Dispatcher.Invoke(() =>
            {
                if (ConfirmLeaveCurrentProcedure())
                {
                    switch (payload.Message.SetPage)
                    {
                        case ZenviVelPageMessage.PageIndex.ColorCalibration:
                            ColorCalibrationRadioButton.IsChecked = true;
                            break;
                        case ZenviVelPageMessage.PageIndex.CustomizedTarget:
                            CustomizedTargetRadioButton.IsChecked = true;
                            break;
                        case ZenviVelPageMessage.PageIndex.History:
                            HistoryRadioButton.IsChecked = true;
                            break;
                        case ZenviVelPageMessage.PageIndex.Appointment:
                            AppointmentButton.IsChecked = true;
                            break;
                        case ZenviVelPageMessage.PageIndex.Setting:
                            SettingsRadioButton.IsChecked = true;
                            break;
                        case ZenviVelPageMessage.PageIndex.SensorCorrelation:
                            ColorCorrelationRadioButton.IsChecked = true;
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Shows or hides the overlay on request from other parts of the app, on the UI thread.
        /// </summary>
        private void FilterMessageHandler(ProArtMessage<DialogFilterMessage> payload)
        {
            Dispatcher.Invoke(() =>
            {
                if (payload.Message.IsShowCalibratingFilter)
                {
                    UserControl_Calibrating.Visibility = Visibility.Visible;
                    // A null message keeps the overlay text as it was.
                    if (payload.Message.Message != null)
                    {
                        TextBlock_Calibrating.Text = payload.Message.Message;
                    }
                    // A null IsShowLoading leaves the loading image and its animation as they
                    // were.
                    if (payload.Message.IsShowLoading != null)
                    {
                        if (payload.Message.IsShowLoading.GetValueOrDefault())
                        {
                            Image_Loading.Visibility = Visibility.Visible;
                            (Resources["LoadingAnime"] as Storyboard)?.Begin();
                        }
                        else
                        {
                            (Resources["LoadingAnime"] as Storyboard)?.Stop();
                            Image_Loading.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    (Resources["LoadingAnime"] as Storyboard)?.Stop();
                    TextBlock_Calibrating.Text = string.Empty;
                    Image_Loading.Visibility = Visibility.Collapsed;
                    UserControl_Calibrating.Visibility = Visibility.Collapsed;
                }
            });
        }

        /// <summary>
        /// On a successful check, the helper's last check time is saved to the app config.
        /// </summary>
        private async Task<bool> CheckUpdate()
        {
            var haveNewVersion = false;
            var liveUpdateHelper = LiveUpdateHelper.Instance;
            bool result = await liveUpdateHelper.CheckUpdate();
            if (result)
            {
                AppConfigHelper.LastCheckUpdateDate = liveUpdateHelper.LastCheckTime;
                return haveNewVersion;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True from mouse down to mouse up on a resize edge. Resizeing_Form only resizes while it
        /// is set.
        /// </summary>
        private bool ResizeInProcess;

        /// <summary>
        /// Capturing the mouse keeps move events coming to the edge rectangle even when the cursor
        /// leaves it.
        /// </summary>
        private void Resize_Init(object sender, MouseButtonEventArgs e)
        {
            Rectangle senderRect = sender as Rectangle;
            if (senderRect != null)
            {
                ResizeInProcess = true;
                senderRect.CaptureMouse();
            }
        }

        private void Resize_End(object sender, MouseButtonEventArgs e)
        {
            Rectangle senderRect = sender as Rectangle;
            if (senderRect != null)
            {
                ResizeInProcess = false;
                senderRect.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Resizes from the edge the rectangle's name refers to and keeps a 16:9 ratio, letting
        /// width decide. Positions are relative to the window's top left corner.
        /// </summary>
        private void Resizeing_Form(object sender, MouseEventArgs e)
        {
            if (ResizeInProcess)
            {
                Rectangle senderRect = sender as Rectangle;
                if (senderRect != null)
                {
                    double mouseX = e.GetPosition(this).X;
                    double mouseY = e.GetPosition(this).Y;

                    senderRect.CaptureMouse();

                    // For a left edge the window moves to the cursor and the width becomes the old
                    // width minus that offset. For example, width 1600 with the cursor at X -100
                    // moves Left 100 to the left and gives 1700.
                    if (senderRect.Name.ToLower().Contains("left"))
                    {
                        this.Left += mouseX;
                        mouseX = this.Width - mouseX;
                    }

                    // Top edge works the same on the vertical axis.
                    if (senderRect.Name.ToLower().Contains("top"))
                    {
                        this.Top += mouseY;
                        mouseY = this.Height - mouseY;
                    }

                    if (mouseX > 0 && mouseY > 0)
                    {
                        // Example: width 1700 and height 900 give 900 × 16/9 = 1600; the width
                        // stays 1700 and the height becomes 1700 × 9/16 = 956.25. A height that
                        // needs more width makes the width grow instead.
                        double heightXwidth = mouseY * 16d / 9d;

                        mouseX = Math.Max(mouseX, heightXwidth);
                        mouseY = mouseX * 9d / 16d;

                        this.Width = mouseX;
                        this.Height = mouseY;
                    }
                }
            }
        }

        /// <summary>
        /// Releasing the button cancels any pending restore-and-drag.
        /// </summary>
        private void TitleGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _restoreForDragMove = false;
        }

        /// <summary>
        /// When the flag is set, the first move restores the window with it horizontally centred on
        /// the cursor. For example, restored width 1200 with the cursor at screen X 800 gives Left
        /// 200. The drag starts only if the left button is still held.
        /// </summary>
        private void TitleGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (_restoreForDragMove)
            {
                _restoreForDragMove = false;


                var mousePos = this.PointToScreen(e.MouseDevice.GetPosition(this));
                this.Left = mousePos.X - this.RestoreBounds.Width * 0.5;
                this.Top = mousePos.Y;

                this.WindowState = WindowState.Normal;

                if (e.LeftButton.Equals(MouseButtonState.Pressed))
                {
                    this.DragMove();
                }
            }
        }
        /// <summary>
        /// Opens the product page for the selected model in the default browser, using the OLED
        /// page path when the panel type is OLED, or the series page when no display is selected.
        /// </summary>
        private void ProductInfoButton_Click(object sender, RoutedEventArgs e)
        {
            var displayModel = (DisplayModel)DisplayListComboBox.SelectedItem;
            var url = "https://www.monitor-maker.example/displays-desktops/monitors/proart/";
            if (displayModel != null)
            {
                if (DisplaySupportHelper.GetPanelType(displayModel.ModelName) == DisplaySupportHelper.PanelType.OLED)
                {
                    url = $"https://www.monitor-maker.example/displays-desktops/monitors/proart/proart-display-oled-{displayModel.ModelName}";
                }
                else
                {
                    url = $"https://www.monitor-maker.example/displays-desktops/monitors/proart/proart-display-{displayModel.ModelName}";
                }
            }
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// After confirmation, checking the radio button opens the user center page through
        /// MenuRadioButtonChecked.
        /// </summary>
        private async void UserCenterButton_Click(object sender, RoutedEventArgs e)
        {
            if (ConfirmLeaveCurrentProcedure())
            {
                UserCenterRadioButton.IsChecked = true;
            }
        }

        /// <summary>
        /// Waits while pumping UI messages so the window keeps redrawing. The two 100 ms sleeps
        /// block; for example, 500 ms takes at least 700 ms in total.
        /// </summary>
        private void UISleep(int milliSec)//不會卡主畫面的sleep
        {
            Thread.Sleep(100);
            DateTimeOffset start = DateTimeOffset.Now;
            do
            {
                this.DoEvents();
            } while ((DateTimeOffset.Now - start) < TimeSpan.FromMilliseconds(milliSec));
            Thread.Sleep(100);
        }

        /// <summary>
        /// Opens the series page through a hidden command shell start command.
        /// </summary>
        private void GetProductsButton_Click(object sender, RoutedEventArgs e)
        {
            var url = "https://www.monitor-maker.example/displays-desktops/monitors/proart/";
            Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
        }

        private void PrivacyPolicy_Button_Click(object sender, RoutedEventArgs e)
        {
            new PrivacyPolicyDialog(MessageCenter,_logger) { Owner = this }.ShowDialog();
        }

        private void EULAButton_Click(object sender, RoutedEventArgs e)
        {
            new EulaDialog() { Owner = this }.ShowDialog();
        }

        //跳轉CloudManager Page
        private void CloudManagerButton_Click(object sender, RoutedEventArgs e)
        {
            if (ConfirmLeaveCurrentProcedure())
            {
                CloudManagerRadioButton.IsChecked = true;
            }
        }

        /// <summary>
        /// Shows the window through the dispatcher so it can be called from any thread; failures
        /// are logged rather than thrown.
        /// </summary>
        public void ShowUI()
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    Show();
                });
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "ShowUI");
            }
        }


        /// <summary>
        /// True only when a display is selected, it has one of the two BRIVERIA_PA support types
        /// and the calibration service is online.
        /// </summary>
        private bool CheckAppointmentEnable()
        {
            var currentDisplay = GetCurrentDisplayModel();
            if (currentDisplay == null)
            {
                return false;
            }
            DisplaySupportHelper.DDCSupportType currentSupportType = DisplaySupportHelper.GetCalibrationSupportType(currentDisplay.ModelName);
            if ((currentSupportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PANonSupportDDC || currentSupportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PASupportDDC) && PelneZaHelper.Instance.IsServiceOnline)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Send priority makes the visibility change run ahead of other queued dispatcher work.
        /// </summary>
        public void ShowDisplayChangedFilter(bool isVisible)
        {
            Dispatcher.Invoke(() =>
            {
                if (isVisible)
                {
                    DisplayChangedFilter.Visibility = Visibility.Visible;
                }
                else
                {
                    DisplayChangedFilter.Visibility = Visibility.Collapsed;
                }
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Carries the two startup probe results from DoWork to RunWorkerCompleted; both default to
        /// false.
        /// </summary>
        internal class InitialResult
        {
            public bool IsServiceOnline { get; set; } = false;

            public bool IsLampArrayServiceRunning { get; set; } = false;
        }
    }
}
