/*
 * Lets a signed-in user accept or withdraw the cloud privacy agreement. Both buttons show a wait
 * overlay and call the cloud only when the choice changes the current
 * AppConfigHelper.PrivacyPolicyAgreement state. They close the dialog with DialogResult true on
 * success or when nothing needs to change. Withdrawing also ends the cloud session: the ticket is
 * erased on the server, local account settings are cleared, cloud appointments are removed, and
 * listeners are told through the message center.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Appointment;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.UserCenter;
using ZenviVel.Utilities;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace ZenviVel.Dialogs
{
    /// <summary>
    /// PrivacyPolicyDialog.xaml 的互動邏輯
    /// </summary>
    public partial class PrivacyPolicyDialog : Window
    {

        private IProArtMessageCenter _messageCenter;
        private ILogger _logger;

        public PrivacyPolicyDialog(IProArtMessageCenter messageCenter, ILogger logger)
        {
            InitializeComponent();

            this._messageCenter = messageCenter;
            this._logger = logger;

        }

        private async void DisagreeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            this.WaitingGrid.Visibility= Visibility.Visible;

            if (AppConfigHelper.PrivacyPolicyAgreement)
            {
                bool result = await AccountHelper.Instance.PrivacyAgreentments(false, this._logger);

                if (result)
                {
                    // The stored ticket is passed to EraseTicket before the local copy is cleared;
                    // clearing first would send an empty ticket.
                    bool eraseTicket = await AccountHelper.Instance.EraseTicket(AppConfigHelper.Ticket, this._logger);

                    // If erasing fails after the withdrawal call succeeded, local login data is
                    // kept and the dialog closes with false and no message.
                    if(eraseTicket)
                    {
                        AppConfigHelper.Ticket = String.Empty;
                        AppConfigHelper.Email = String.Empty;
                        AppConfigHelper.CusID = String.Empty;
                        AppConfigHelper.UserName = String.Empty;
                        AppConfigHelper.PrivacyPolicyAgreement = false;

                        // Each cloud appointment is removed from the task scheduler and then from
                        // the appointment store, one at a time.
                        foreach (var appoID in AppointmentHelper.GetCloudAppointments(null).Select(cloudAppo => cloudAppo.ID))
                        {
                            await TaskSchedulerHelper.Instance.RemoveCloudAppointment(appoID);
                            await AppointmentHelper.RemoveCloudAppointment(appoID);
                        }

                        // Asks listeners to switch to the color calibration page, then announces
                        // the logout.
                        this._messageCenter.Publish(this, new ZenviVelPageMessage()
                        {
                            SetPage = ZenviVelPageMessage.PageIndex.ColorCalibration
                        });
                        this._messageCenter.Publish(this, new AIOTEventMessage()
                        {
                            Event = AIOTEventMessage.AIOTEvent.UserLogout
                        });

                        DialogResult = true;
                    }
                    else
                    {
                        DialogResult = false;
                    }
                }
                else
                {
                    new MessageDialog()
                    {
                        Title = Resource.string_notice,
                        ButtonType = MessageBoxButton.OK,
                        Message = "Can't send agreement data to cloud.",
                        Owner = this
                    }.ShowDialog();

                    DialogResult = false;
                }
            }
            else
            {
                // Already not agreed, so there is nothing to withdraw and the dialog just closes
                // as confirmed.
                DialogResult = true;
            }

            // Reached on every branch after DialogResult is set, to undo the wait state.
            this.WaitingGrid.Visibility = Visibility.Collapsed;
            this.Cursor = Cursors.Arrow;
        }

        private async void AgreeButton_Click(object sender, RoutedEventArgs e)
        {
            bool result = false;

            this.Cursor = Cursors.Wait;
            this.WaitingGrid.Visibility = Visibility.Visible;

            if (!AppConfigHelper.PrivacyPolicyAgreement)
            {
                // Agreeing needs a customer ID; without one the user is told to log in and the
                // dialog closes with false.
                if (string.IsNullOrEmpty(AppConfigHelper.CusID))
                {
                    new MessageDialog()
                    {
                        Title = Resource.string_notice,
                        ButtonType = MessageBoxButton.OK,
                        Message = Resource.string_cloud_management_login,
                        Owner = this
                    }.ShowDialog();

                    DialogResult = false;
                }
                else
                {
                    // Unlike the withdrawal path, no local setting is written here; success is
                    // only announced through PrivacyPolicyStatusChange.
                    result = await AccountHelper.Instance.PrivacyAgreentments(true, this._logger);

                    if (result)
                    {
                        this._messageCenter.Publish(this, new AIOTEventMessage()
                        {
                            Event = AIOTEventMessage.AIOTEvent.PrivacyPolicyStatusChange
                        });
                        DialogResult = true;
                    }
                    else
                    {
                        new MessageDialog()
                        {
                            Title = Resource.string_notice,
                            ButtonType = MessageBoxButton.OK,
                            Message = "Can't send agreement data to cloud.",
                            Owner = this
                        }.ShowDialog();

                        DialogResult = false;
                    }
                }
            }
            else
            {
                DialogResult = true;
            }

            this.WaitingGrid.Visibility = Visibility.Collapsed;
            this.Cursor = Cursors.Arrow;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the system open the link with its default handler, and Handled
            // stops WPF from navigating to it itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri)
            {
                UseShellExecute = true
            });

            e.Handled = true;
        }
    }
}
