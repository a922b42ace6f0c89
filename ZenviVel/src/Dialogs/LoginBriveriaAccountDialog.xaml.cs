/*
 * Takes an e-mail and a password and signs in through the account helper for the region chosen at
 * construction. While the request runs, the button is disabled and the cursor shows a wait. A
 * non-empty ticket is stored together with the region and closes the dialog as accepted. Otherwise
 * an error box is shown and the button is enabled again.
 */
using Microsoft.Extensions.Logging;
using System.Windows;
using System.Windows.Input;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.UserCenter;
using ZenviVel.Utilities;

namespace ZenviVel.Dialogs
{
    /// <summary>
    /// Signs in to the account service of the given region. On success the ticket and region are
    /// stored in the app settings and DialogResult is true; Cancel or closing leaves it not true.
    /// </summary>
    public partial class LoginBriveriaAccountDialog : Window
    {
        private readonly AccountRegion _region;
        private readonly IProArtMessageCenter _messageCenter;
        private readonly ILogger _logger;

        public LoginBriveriaAccountDialog(bool isCNRegion, IProArtMessageCenter messageCenter, ILogger logger)
        {
            InitializeComponent();
            _region = isCNRegion ? AccountRegion.CN : AccountRegion.Global;
            _messageCenter = messageCenter;
            _logger = logger;
        }

        private async void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            LoginButton.IsEnabled = false;
            Cursor = Cursors.Wait;

            // The shared helper's region is set first, so Login contacts the service of this
            // dialog's region.
            AccountHelper.Instance.CurrentRegion = _region;
            string ticket = await AccountHelper.Instance.Login(EmailTextBox.Text, PasswordBox.Password, _logger);

            Cursor = Cursors.Arrow;
            if (!string.IsNullOrEmpty(ticket))
            {
                AppConfigHelper.Ticket = ticket;
                AppConfigHelper.AccountRegion = _region;
                // Setting DialogResult on a window opened with ShowDialog closes it.
                DialogResult = true;
                return;
            }

            new MessageDialog(false, _messageCenter)
            {
                Title = Resource.string_error,
                Message = Resource.string_login_account_failed,
                ButtonType = MessageBoxButton.OK,
                PositiveText = Resource.string_ok,
                Owner = this
            }.ShowDialog();
            // The button is enabled again only after the error box closes, so the user can try
            // again.
            LoginButton.IsEnabled = true;
        }
    }
}
