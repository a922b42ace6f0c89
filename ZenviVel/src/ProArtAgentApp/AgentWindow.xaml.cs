/*
 * Runs a hidden window as a tray agent that links certain monitors to a cloud service. The
 * constructor builds a tray icon whose menu publishes page messages or shuts the application down,
 * and Window_Loaded subscribes the message handlers. Display add and remove messages keep a
 * dictionary of IotDevice objects keyed by serial number, and a login pass then connects each
 * device, sends its online status and syncs its device twin. Unlock, task update and bind messages
 * are forwarded to the device with the matching key, and each login attempt starts a one-minute
 * timer that repeats the login.
 */
using H.NotifyIcon;
using H.NotifyIcon.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.VisualBasic;
using ZenviVel.Commands;
using System.Collections.Generic;
using System.Linq;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.ProArtAgentApp.AIOTDevice;
using ZenviVel.ProArtAgentApp;
using ZenviVel.Utilities;
using System;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Threading;
using ZenviVel.ProArtAgentApp.AIOTDevice.APIORM;
using Newtonsoft.Json;
using ZenviVel.Models;

namespace ZenviVel.ProArtAgentApp
{
    /// <summary>
    /// Interaction logic for AgentWindow.xaml
    /// </summary>
    public partial class AgentWindow : Window, IAgentManager
    {

        /// <summary>
        /// Copied from AppConfigHelper here and on UserLogin, and cleared on UserLogout;
        /// LoginCloudServie and IsReadyToConnect read AppConfigHelper.CusID directly rather than
        /// this property.
        /// </summary>
        public string CusId { get; private set; } = string.Empty;
        public string Token { get; private set; } = string.Empty;
        private TaskbarIcon _taskbarIcon;
  
        private ContextMenu _menu = new ContextMenu();
        private DispatcherTimer _retryConnectionTimer = new DispatcherTimer();
        private ILogger<AgentWindow> _logger;
        public IProArtMessageCenter MessageCenter { get; private set; }
        /// <summary>
        /// Keyed by monitor serial number and filled only from the AddItems of display change
        /// messages, for the two BRIVERIA support types.
        /// </summary>
        private Dictionary<string, IotDevice> _iotDevices = new Dictionary<string, IotDevice>();
        private bool _isConnectHub = false;
        IHost Host;

        public AgentWindow(IHost host, ILogger<AgentWindow> logger, IProArtMessageCenter messgeCenter)
        {
            InitializeComponent();
            CusId = AppConfigHelper.CusID;
            Token = AppConfigHelper.Ticket;
            Host = host;
            _logger = logger;
            MessageCenter = messgeCenter;
            // The timer is not started here; the first start comes from the finally block of
            // LoginCloudServie.
            _retryConnectionTimer.Interval = TimeSpan.FromMinutes(1);
            _retryConnectionTimer.Tick += RetryConnectionTimer_Tick;


            _menu.Items.Clear();
            // Each menu command's can-execute delegate returns true, so every item is always
            // enabled.
            _menu.Items.Add(new MenuItem()
            {
                Header = Resource.string_open,
                Command = new RelayCommand(() => {
                    MessageCenter.Publish(this, new ZenviVelPageMessage() { SetPage = ZenviVelPageMessage.PageIndex.ColorCalibration });
                }, () => { return true;})
            });
            _menu.Items.Add(new MenuItem()
            {
                Header = Resource.string_check_appointment,
                Command = new RelayCommand(() =>
                {
                    // Uses the constructor parameter, which is the same object that MessageCenter
                    // was set to above.
                    messgeCenter.Publish(this, new ZenviVelPageMessage() { SetPage = ZenviVelPageMessage.PageIndex.Appointment });
                }, () => { return true; })
            });
            _menu.Items.Add(new Separator());

            _menu.Items.Add(new MenuItem()
            {
                Header = Resource.string_exit,
                Command = new RelayCommand(() =>
                {
                    // Exit ends the whole application, not just the tray agent.
                    Application.Current.Shutdown();
            }, () => { return true; })
            });


            {
                // Initialize NotifyIcon         
                _taskbarIcon = new TaskbarIcon();
                // The pack URI must resolve to an embedded resource in the ZenviVel
                // assembly, or building the window fails.
                Stream iconStream =
                    Application.GetResourceStream(new Uri(@"pack://application:,,,/ZenviVel;component/Assets/ProArt/calibration_512x512_icon.ico")).Stream;
                // The context menu opens on either mouse button.
                _taskbarIcon.ToolTipText = "ProArt Calibration";
                _taskbarIcon.Icon = new Icon(iconStream);
                _taskbarIcon.ContextMenu = _menu;
                _taskbarIcon.MenuActivation = PopupActivationMode.LeftOrRightClick;
                // An icon built in code (outside any visual tree) is only put in the tray once created.
                _taskbarIcon.ForceCreate(false);
            }

            // The window is hidden once its content first renders, and Window_Loaded hides it too,
            // so it never stays on screen.
            ContentRendered += AgentWindow_ContentRendered;
        }

        private void AgentWindow_ContentRendered(object sender, EventArgs e)
        {
             Hide();
        }

        /// <summary>
        /// Errors from the login are caught and logged inside LoginCloudServie, so this async void
        /// handler does not see them.
        /// </summary>
        private async void RetryConnectionTimer_Tick(object sender, EventArgs e)
        {
            await LoginCloudServie();
        }

        #region Process AP Message and response

        private async void RequestUnlockHandler(ProArtMessage<RequestUnlockModel> message)
        {
            // Messages this window published itself are ignored; a serial number with no linked
            // device is dropped without a log entry.
            if( message.Source == this )
                return;
            if( _iotDevices.ContainsKey( message.Message.SerialNumber ))
            {
                IotDevice device = _iotDevices[message.Message.SerialNumber];
                // Reads the stored settings for this model and register id so their
                // RequestUnlockTimestamp is passed on with the unlock request.
                DisplayConfigSetting setting = DisplayConfigSetting.GetMonitorSetting( device.ModelName, device.RegisterId , null);
                await device.RequestUnlock(message.Message.UnlcokOSDProfile, message.Message.UnlockTask,setting.RequestUnlockTimestamp);
            }
        }

        private async void TaskUpdateHandler(ProArtMessage<TaskUpdateMessage> message)
        {
            string deviceId = message.Message.TaskData.Device;
            if (message.Source == this)
                return;
            // The device key comes from TaskData.Device, not from a serial number field.
            if( _iotDevices.ContainsKey(deviceId))
            {
                IotDevice device = _iotDevices[deviceId];
                // The task update is awaited before the file upload starts, so the upload always
                // follows the status message.
                await device.SendTaskUpdateMessagesAsync(message.Message.TaskData);
                await device.FileUpload(message.Message.UploadData.TaskId, message.Message.UploadData.UploadPath);

            }
        }

        private async void HandleBindingAction(ProArtMessage<BindActionData> message)
        {
            if( message.Source == this )
                return;

            var bindAction = message.Message;
            if (_iotDevices.ContainsKey(bindAction.device))
            {
                IotDevice device = _iotDevices[bindAction.device];
                ColorManagerHttpResponse result = await device.BindActionAsync(bindAction);
                // A 204 status publishes nothing; any other status publishes a BindResultData
                // carrying the handle code and message from the response.
                if (result.httpResponse != 204)
                {
                    MessageCenter.Publish(this, new BindResultData()
                    {
                        device = bindAction.device,
                        handleCode = result.handleCode,
                        message = result.message
                    });
                }
                // The full response is logged at debug level for every bind on a linked device,
                // whatever its status.
                _logger.LogDebug("Bind action result:\n{Result}", JsonConvert.SerializeObject(result, Formatting.Indented));
            }
        }
        /// <summary>
        /// Display Changed Update (connect or disconnect) from Manager
        /// </summary>
        /// <param name="message"></param>
        private void AIOTDisplayChangedUpdate(ProArtMessage<DisplayChangedMessage> message)
        {
            if (message.Source == this)
                return;
            // The work is queued on the window's dispatcher, so dictionary changes and the login
            // run on the UI thread. Removals run before additions: a serial number in both lists
            // is disconnected, removed, and then re-created as a fresh device.
            this.Dispatcher.BeginInvoke(async () =>
            {
                List<IDisplayModel> displayLists = message.Message.CurrentList;
                List<IDisplayModel> removeItems = message.Message.RemoveItems;
                foreach (var display in removeItems)
                {
                    if (_iotDevices.ContainsKey(display.SerialNumber))
                    {
                        // Disconnect is not awaited, so the entry is removed while the disconnect
                        // may still be running.
                        _iotDevices[display.SerialNumber]?.Disconnect();
                        _iotDevices.Remove(display.SerialNumber);
                    }
                }
                foreach (var display in message.Message.AddItems)
                {
                    // A serial number that is already linked keeps its existing device; the add is
                    // skipped.
                    if( !_iotDevices.ContainsKey(display.SerialNumber))
                    {
                        var supportType = DisplaySupportHelper.GetCalibrationSupportType(display.ModelName);
                        // Only the two BRIVERIA support types get a cloud device. Other monitors
                        // are never linked.
                        if (supportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PASupportDDC ||
                            supportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PANonSupportDDC)
                        {
                            // The window itself is set as the device's TaskBarInterface, alongside
                            // the message center and logger.
                            _iotDevices.Add(display.SerialNumber, new IotDevice(display.ModelName, display.SerialNumber, MessageCenter, this, _logger, false) { TaskBarInterface = this });
                        }
                    }
                }

                // Network availability is not checked here; LoginCloudServie checks it and returns
                // early if the network is down.
                if (IsReadyToConnect())
                {
                    await LoginCloudServie();
                }
            });
        }
        /// <summary>
        /// Recevied AIOT Event
        /// </summary>
        /// <param name="message"></param>
        private void AIOTStatusChangedUpdate(ProArtMessage<AIOTEventMessage> message)
        {
            // Unlike the other handlers, this one does not skip messages whose source is this
            // window.
            this.Dispatcher.BeginInvoke(async () =>
            {
                switch (message.Message.Event)
                {
                    case AIOTEventMessage.AIOTEvent.UserLogin:
                        // The cached credentials are refreshed before the login so the properties
                        // match the newly logged-in user.
                        CusId = AppConfigHelper.CusID;
                        Token = AppConfigHelper.Ticket;

                        await LoginCloudServie();
                        break;

                    case AIOTEventMessage.AIOTEvent.UserLogout:
                        // Devices are disconnected first and the credentials cleared afterwards.
                        await LogoutCloudService();
                        CusId = string.Empty;
                        Token = string.Empty;
                        break;
                    case AIOTEventMessage.AIOTEvent.PrivacyPolicyStatusChange:
                        if (AppConfigHelper.PrivacyPolicyAgreement)
                            await LoginCloudServie();
                        else
                            await LogoutCloudService();
                        break;
                    case AIOTEventMessage.AIOTEvent.USBConnectted:
                        // A snapshot list is iterated because each call is awaited. Example: with
                        // devices A and B and an event carrying B's register id, B gets
                        // SetUsbConnectionAsync(true) and A gets SendOnlineMessagesAsync(false).
                        foreach (var device in _iotDevices.Values.ToList())
                        {
                            if (device.RegisterId.Equals(message.Message.SerialNumber))
                                await device.SetUsbConnectionAsync(true); 
                            else
                                await device.SendOnlineMessagesAsync(false); 
                        }
                        break;
                }
            });
        }


        #endregion

        #region cloud service

        private async Task LoginCloudServie()
        {
            try
            {
                // The guards run in order: network, then customer id, then privacy agreement; each
                // logs an error and returns without touching any device.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    _logger.LogError("Network is not ready");
                    return;
                }
                if (AppConfigHelper.CusID.Equals(string.Empty))
                {
                    _logger.LogError("User not login");
                    return;
                }

                if (!AppConfigHelper.PrivacyPolicyAgreement)
                {
                    _logger.LogError("Privacy Policy not agree");
                    return;
                }

                // Devices already initialised or already connected are skipped, so repeated timer
                // ticks only act on devices that are not connected.
                foreach (var device in _iotDevices.Values)
                {
                    if (device == null)
                        continue;
                    if (!device.IsIOTInitial)
                    {
                        if (!device.IsDeviceConnected)
                        {
                            // The order is connect, then announce online, then sync the device
                            // twin.
                            await device.Connect();
                            await device.SendOnlineMessagesAsync(true);
                            await device.SyncDeviceTwin();
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so later devices wait for the next attempt.
                _logger.LogError(ex, "Login Cloud Service Error");
            }
            finally
            {
                // The finally block also runs on the early returns above, so the one-minute retry
                // starts even when the network, login or privacy checks fail.
                _retryConnectionTimer.Start();
            }

          
        }

        /// <summary>
        ///  disconnect device
        /// </summary>
        /// <returns></returns>
        private async Task LogoutCloudService()
        {

            // Only devices reporting a connection are disconnected, one at a time; the devices
            // stay in the dictionary for a later login.
            foreach (var device in _iotDevices.Values.ToList())
            {
                if (device.IsDeviceConnected)
                {
                    await device.Disconnect();
                }
            }
        }

        /// <summary>
        /// Checks only the privacy agreement and a non-empty customer id.
        /// </summary>
        private bool IsReadyToConnect()
        {
            return (AppConfigHelper.PrivacyPolicyAgreement 
                 && !string.IsNullOrEmpty(AppConfigHelper.CusID));
        }

        #endregion

        #region UI event handle
        /// <summary>
        /// Callable from any thread because the balloon is shown through the dispatcher; a null
        /// timeout is passed through unchanged.
        /// </summary>
        public void ShowBalloon(string title, string message, int? timeout)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                _taskbarIcon?.ShowCustomBalloon(new AgentErrorBallon() { Title = title, Message = message }, PopupAnimation.Fade, timeout);
            });
        }

        #endregion

        /// <summary>
        /// Each subscription here has a matching Unsubscribe in Window_Unloaded with the same
        /// handler, so adding a handler means adding it in both places.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Display Data hander
            MessageCenter.Subscribe<DisplayChangedMessage>(AIOTDisplayChangedUpdate, false);
            // AIOT Status handle
            MessageCenter.Subscribe<AIOTEventMessage>(AIOTStatusChangedUpdate, true);
            // BindAction handle
            MessageCenter.Subscribe<BindActionData>(HandleBindingAction, true);
            // Calibration Run Handle      
            MessageCenter.Subscribe<TaskUpdateMessage>(TaskUpdateHandler, true);
            // Monitor control Handle
            MessageCenter.Subscribe<RequestUnlockModel>(RequestUnlockHandler, true);


            // Hides the window as soon as the handlers are registered.
            Hide();

        }

        /// <summary>
        /// Removes the same five handlers that Window_Loaded registered, so messages no longer
        /// reach this window after it unloads.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {

            // Display Data hander
            MessageCenter.Unsubscribe<DisplayChangedMessage>(AIOTDisplayChangedUpdate);
            // AIOT Status     
            MessageCenter.Unsubscribe<AIOTEventMessage>(AIOTStatusChangedUpdate);
            // BindAction handle
            MessageCenter.Unsubscribe<BindActionData>(HandleBindingAction);
            // Calibration Run Handle      
            MessageCenter.Unsubscribe<TaskUpdateMessage>(TaskUpdateHandler);
            // Monitor control
            MessageCenter.Unsubscribe<RequestUnlockModel>(RequestUnlockHandler);

        }
    }
}
