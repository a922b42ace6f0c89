/*
 * Shows the signed-in account, runs sign-in and sign-out from one button, and lists products that
 * can be registered. When the page loads it subscribes to display-change messages and calls
 * UpdateLoginStatus. That method sets the labels and isLogin, then calls UpdateProductList.
 * UpdateProductList builds ProductsList from unregistered displays and, when signed in, from
 * products the account owns. Async work is wrapped in DialogFilterMessage publications, true
 * before it starts and false after it ends. Product view models report registration outcomes back
 * through RegisterProductResult.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Appointment;
using ZenviVel.CustomComponent;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.UserCenter;
using ZenviVel.Utilities;
using ZenviVel.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// Interaction logic for UserCenterPage.xaml
    /// </summary>
    public partial class UserCenterPage : Page, IProductRegister
    {
        private ILogger _logger;
        private BriveriaUser _loginUser;
        public ObservableCollection<ProductViewModel> ProductsList { get; private set; } = new ObservableCollection<ProductViewModel>();
        /// <summary>
        /// Starts empty and is replaced whole by DisplayChangedUpdate; until a display message
        /// arrives, only account-owned products can appear in the list.
        /// </summary>
        private List<IDisplayModel> _currentDisplayList = new List<IDisplayModel>();
        private bool isLoadFromConfig = false;
        /// <summary>
        /// Set only by UpdateLoginStatus; UpdateProductList reads it, so it must be set before the
        /// list is rebuilt.
        /// </summary>
        private bool isLogin = false;
        IProArtMessageCenter _messageCenter;
        /// <summary>
        /// The same BriveriaUser instance is kept and changed in place on sign-in and sign-out, so
        /// other holders of that object see the change.
        /// </summary>
        public UserCenterPage(BriveriaUser loginUser, IProArtMessageCenter messageCenter, ILogger logger)
        {
            InitializeComponent();
            _logger = logger;
            _loginUser = loginUser;
            _messageCenter = messageCenter;
        }

        /// <summary>
        /// The one button signs in or signs out depending on whether CustId is empty. The handler
        /// ends by calling UpdateLoginStatus to relabel the button and rebuild the product list.
        /// </summary>
        async void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            // This lock is released at the end of the handler on both branches; the sign-in and
            // the cloud cleanup catch their exceptions, so the release is always reached.
            _messageCenter.Publish(this, new DialogFilterMessage(true, null, true));
            if (string.IsNullOrEmpty(_loginUser.CustId))
            {
                try
                {
                    // Always false here, so the dialog is never built in its other region mode.
                    bool isCNRegion = false;
                    LoginBriveriaAccountDialog loginDialog = new LoginBriveriaAccountDialog(isCNRegion, _messageCenter, _logger);
                    loginDialog.ShowDialog();

                    // DialogResult is a nullable bool, and GetValueOrDefault treats null (a dialog
                    // closed without a result) as false, so nothing further happens.
                    if (loginDialog.DialogResult.GetValueOrDefault())
                    {
                        // The region has to be set before GetUserId so that the ticket from the
                        // dialog is resolved against the matching account service.
                        AccountHelper.Instance.CurrentRegion = AppConfigHelper.AccountRegion;
                        // On success the shared user object is refreshed and UserLogin is
                        // published so other subscribers can react; on failure a modal error owned
                        // by this page's window is shown.
                        if (await AccountHelper.Instance.GetUserId(AppConfigHelper.Ticket, _logger))
                        {
                            _loginUser.Refresh();
                            _messageCenter.Publish(this, new AIOTEventMessage() { Event = AIOTEventMessage.AIOTEvent.UserLogin });
                        }
                        else
                        {
                            MessageDialog dialog = new MessageDialog(false, null)
                            {
                                Title = Resource.string_error,
                                Message = Resource.string_login_account_failed,
                                ButtonType = MessageBoxButton.OK,
                                PositiveText = Resource.string_ok,
                                Owner = Window.GetWindow(this)
                            };
                            dialog.ShowDialog();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only logged, so control still reaches the closing
                    // DialogFilterMessage and the status update.
                    _logger.LogError(ex, "Login failed");
                }
            }
            else
            {
                // Local state is cleared only if the server erases the ticket. On false nothing
                // changes, and UpdateLoginStatus shows the same signed-in state again.
                if (await AccountHelper.Instance.EraseTicket(AppConfigHelper.Ticket, _logger))
                {
                    AppConfigHelper.Ticket = string.Empty;
                    AppConfigHelper.Email = string.Empty;
                    AppConfigHelper.CusID = string.Empty;
                    AppConfigHelper.UserName = string.Empty;
                    // The privacy agreement is reset too, so the next account starts from false.
                    AppConfigHelper.PrivacyPolicyAgreement = false;
                    // Clearing CustId on the shared instance is what makes UpdateLoginStatus show
                    // the signed-out state.
                    _loginUser.LoginUser = string.Empty;
                    _loginUser.Email = string.Empty;
                    _loginUser.CustId = string.Empty;
                    _loginUser.Ticket = string.Empty;
                    // Cloud schedules belong to the account that is signing out, so each one is
                    // removed from both the task scheduler and the local appointment store. Local
                    // schedules stay. The service being unreachable fails the cleanup, not the
                    // sign-out.
                    try
                    {
                        var cloudAppos = Appointment.AppointmentHelper.GetCloudAppointments(null);
                        foreach (string appoId in cloudAppos.Select(cloudAppo => cloudAppo.ID))
                        {
                            // For each ID the scheduler entry is removed before the store entry.
                            // An exception in either call ends the loop, and the rest of the
                            // appointments are left as they are.
                            await TaskSchedulerHelper.Instance.RemoveCloudAppointment(appoId);
                            await AppointmentHelper.RemoveCloudAppointment(appoId);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Remove cloud appointments failed");
                    }
                    // Published after the cleanup attempt, whether or not the cleanup succeeded.
                    _messageCenter.Publish(this, new AIOTEventMessage() { Event = AIOTEventMessage.AIOTEvent.UserLogout });
                }
            }
            _messageCenter.Publish(this, new DialogFilterMessage(false, null, false));
            await UpdateLoginStatus();
        }
        /// <summary>
        /// Only swaps the list reference; the visible product list changes on the next
        /// UpdateProductList call, not here.
        /// </summary>
        private void DisplayChangedUpdate(ProArtMessage<DisplayChangedMessage> message)
        {
            _currentDisplayList = message.Message.CurrentList;
        }

        /// <summary>
        /// Rows are added in a fixed order: unregistered displays first, then account-owned
        /// products. Example: two displays, one "AUS" with no ownership record and one from another
        /// manufacturer, plus three owned products, give 1 + 3 = 4 rows.
        /// </summary>
        private async Task UpdateProductList()
        {
            ProductsList.Clear();
            var productList = new List<Products>();
            // When signed out, productList stays empty, so only unregistered displays are listed.
            if (isLogin)
            {
                productList = await ProductRegisterHelper.GetUserOwnership(AppConfigHelper.CusID, _logger);
            }

            foreach (var display in _currentDisplayList)
            {
                // Only manufacturer IDs "AUS" and "ACI" pass; every other display is skipped.
                if (!display.ManufacturerId.Equals("AUS") && !display.ManufacturerId.Equals("ACI"))
                {
                    continue;
                }
                else
                {
                    try
                    {
                        // The ownership lookup is by serial number. A null result adds an
                        // unregistered row; a non-null result adds nothing here, so a registered
                        // display appears only through the account's own list.
                        var unkonwProduct = await ProductRegisterHelper.GetProductOwnership(display.SerialNumber, _logger);
                        if (unkonwProduct == null)
                        {
                            Products product = new Products()
                            {
                                model = display.ModelName,
                                serial_no = display.SerialNumber,
                                register_date = "Unregister",
                                type = "Display"
                            };
                            ProductsList.Add(new ProductViewModel(product, _messageCenter)
                            {
                                IsRegister = false,
                                ProductRegisterCallback = this,
                                IsLogin = isLogin
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed lookup drops only that display and the loop goes on.
                        _logger.LogError(ex, "Get Product Ownership failed : " + ex.Message);
                        continue;
                    }
                }
            }
            foreach (var product in productList)
            {
                // IsLogin is not assigned for owned products, so it keeps the view model's
                // default.
                ProductsList.Add(new ProductViewModel(product, _messageCenter)
                {
                    IsRegister = true,
                    ProductRegisterCallback = this
                });
            }
            // The same collection instance is assigned each time; it was cleared and refilled
            // above.
            ProductsListBox.ItemsSource = ProductsList;
        }
        /// <summary>
        /// Called back by product view models with a registration status code. Only code 1 rebuilds
        /// the list, wrapped in DialogFilterMessage like Page_Loaded. Codes 0 and 7 only log.
        /// Unlisted codes such as 5 and 10 do nothing.
        /// </summary>
        public async void RegisterProductResult(int statusCode)
        {
            switch (statusCode)
            {
                case 0: // data lost
                    _logger.LogError("Register Product Failed. Data lost.");
                    break;
                case 1: // success
                    _messageCenter.Publish(this, new DialogFilterMessage(true, null));
                    await UpdateProductList();
                    _messageCenter.Publish(this, new DialogFilterMessage(false, null));
                    break;
                case 2: // serial number already registered by others
                    _logger.LogError("SN is registered.");
                    // The braces after this declaration are an ordinary block that sets properties
                    // after construction. Unlike the sign-in failure dialog, this one gets the
                    // message center and no PositiveText.
                    MessageDialog dialog2 = new MessageDialog(false, _messageCenter);
                    {
                        dialog2.Title = Resource.string_notice;
                        dialog2.Message = Resource.string_serial_number_is_registered_by_others;
                        dialog2.ButtonType = MessageBoxButton.OK;
                        dialog2.Owner = Window.GetWindow(this);
                    };
                    dialog2.ShowDialog();
                    break;
                case 3: // serial number already registered by this user
                    _logger.LogError("This serial number has been registered.");
                    MessageDialog dialog = new MessageDialog(false, _messageCenter);
                    {
                        dialog.Title = Resource.string_notice;
                        dialog.Message = Resource.string_serial_number_is_registered;
                        dialog.ButtonType = MessageBoxButton.OK;
                        dialog.Owner = Window.GetWindow(this);
                    };
                    dialog.ShowDialog();
                    break;
                case 4: // customer id not found
                    _logger.LogError("Can not find this CusID.");
                    MessageDialog dialog3 = new MessageDialog(false, _messageCenter);
                    {
                        dialog3.Title = Resource.string_notice;
                        // Unlike cases 2 and 3, the message text here is a literal rather than a
                        // Resource string; the same holds for cases 6, 8, 9 and 11.
                        dialog3.Message = "Can not find this CusID.";
                        dialog3.ButtonType = MessageBoxButton.OK;
                        dialog3.Owner = Window.GetWindow(this);
                    };
                    dialog3.ShowDialog();
                    break;
                case 6: // serial number incorrect
                    _logger.LogError("[$CLASS$][$METHOD$] Serial number incorrect.");
                    MessageDialog dialog4 = new MessageDialog(false, _messageCenter);
                    {
                        dialog4.Title = Resource.string_notice;
                        dialog4.Message = "Serial number incorrect.";
                        dialog4.ButtonType = MessageBoxButton.OK;
                        dialog4.Owner = Window.GetWindow(this);
                    };
                    dialog4.ShowDialog();
                    break;
                case 7: // caller id incorrect
                    _logger.LogError("CallerID incorrect.");
                    break;
                case 8: // purchase date error
                    _logger.LogError("Purchase Date error!");
                    MessageDialog dialog5 = new MessageDialog(false, _messageCenter);
                    {
                        dialog5.Title = Resource.string_notice;
                        dialog5.Message = "Purchase Date error!";
                        dialog5.ButtonType = MessageBoxButton.OK;
                        dialog5.Owner = Window.GetWindow(this);
                    };
                    dialog5.ShowDialog();
                    break;
                case 9: // service error
                    _logger.LogError("[$CLASS$][$METHOD$] Service Error");
                    MessageDialog dialog6 = new MessageDialog(false, _messageCenter);
                    {
                        dialog6.Title = Resource.string_notice;
                        dialog6.Message = "Service Error";
                        dialog6.ButtonType = MessageBoxButton.OK;
                        dialog6.Owner = Window.GetWindow(this);
                    };
                    dialog6.ShowDialog();
                    break;
                case 11: // check number incorrect
                    _logger.LogError("[$CLASS$][$METHOD$] Check number incorrect !");
                    MessageDialog dialog7 = new MessageDialog(false, _messageCenter);
                    {
                        dialog7.Title = Resource.string_notice;
                        dialog7.Message = "Check number incorrect !";
                        dialog7.ButtonType = MessageBoxButton.OK;
                        dialog7.Owner = Window.GetWindow(this);
                    };
                    dialog7.ShowDialog();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Subscribes before the first list build so later display changes are captured; the list
        /// itself is rebuilt only by UpdateLoginStatus or a successful registration.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _messageCenter.Subscribe<DisplayChangedMessage>(DisplayChangedUpdate, false);
            _messageCenter.Publish(this, new DialogFilterMessage(true, null));
            await UpdateLoginStatus();
            _messageCenter.Publish(this, new DialogFilterMessage(false, null));
        }

        /// <summary>
        /// Subscriptions are paired with Loaded and Unloaded, so a page loaded again subscribes
        /// again without duplicating the handler.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _messageCenter.Unsubscribe<DisplayChangedMessage>(DisplayChangedUpdate);
        }

        /// <summary>
        /// Derives the signed-in state from CustId alone, updates the labels and the button's
        /// automation name together, then rebuilds the product list.
        /// </summary>
        private async Task UpdateLoginStatus()
        {
            if (string.IsNullOrEmpty(_loginUser.CustId))
            {
                UserNameTextBlock.Text = "User Not Login";
                EmailTextBlock.Text = "--";
                LogoutButton.Content = Resource.string_sign_in;
                // The automation name is kept equal to the visible button text so screen readers
                // announce the current action.
                AutomationProperties.SetName(LogoutButton, Resource.string_sign_in);
                isLogin = false;
            }
            else
            {
                UserNameTextBlock.Text = _loginUser.LoginUser;
                EmailTextBlock.Text = _loginUser.Email;
                LogoutButton.Content = Resource.string_log_out;
                AutomationProperties.SetName(LogoutButton, Resource.string_log_out);
                isLogin = true;
            }

            // Having a customer ID and email but no ticket sets isLoadFromConfig and disables the
            // button, so sign-out cannot be started from this page in that state.
            if (!string.IsNullOrEmpty(_loginUser.CustId) && !string.IsNullOrEmpty(_loginUser.Email) && string.IsNullOrEmpty(_loginUser.Ticket))
            {
                isLoadFromConfig = true;
                LogoutButton.IsEnabled = false;
            }
            // Runs after isLogin is set because UpdateProductList decides from it whether to fetch
            // owned products.
            await UpdateProductList();
        }
    }
}
