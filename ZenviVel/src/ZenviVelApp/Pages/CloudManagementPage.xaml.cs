/*
 * Shows cloud deployment status for the connected displays. Each published display list is
 * filtered into DeviceList, and AIOT device-twin events refresh the matching entry. UpdateUILayout
 * shows exactly one of four views: no devices, no network, no cloud login, or the device list. The
 * cloud check can raise privacy policy and EULA dialogs. Message center and network subscriptions
 * are added in Page_Loaded and removed in Page_Unloaded, so the handlers run only while the page
 * is loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using ZenviVel.Dialogs;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ZenviVelApp.Interface;
using ZenviVel.Utilities;
using ZenviVel.ViewModel;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// 雲端佈署頁面
    /// </summary>
    public partial class CloudManagementPage : Page, IDialogInterface
    {
        private IProArtMessageCenter _messageCenter;
        private ILogger _logger;

        public ObservableCollection<DeviceBindingViewModel> DeviceList { get; set; } = new ObservableCollection<DeviceBindingViewModel>();
        
        /// <summary>
        /// Set once in the constructor and passed unchanged to every DeviceBindingViewModel created
        /// in UpdateDisplayChange.
        /// </summary>
        private bool _massDepolyFlag = false;

        public CloudManagementPage(IProArtMessageCenter messageCenter, ILogger logger, bool massDepoly = false)
        {
            InitializeComponent();
            DataContext = this;

            this._messageCenter = messageCenter;
            this._logger = logger;
            this._massDepolyFlag = massDepoly;
        }


        private void AIOTEventHandler(ProArtMessage<AIOTEventMessage> message)
        {
            // Messages this page published itself are ignored.
            if (message.Source == this) return;

            // The body runs synchronously on the page's UI thread, so DeviceList and the controls
            // are touched only from there.
            Dispatcher.Invoke(() =>
            {
                switch (message.Message.Event)
                {

                    case AIOTEventMessage.AIOTEvent.DeviceTwinsUpdate:
                        // Only the first device whose serial number matches is updated, because
                        // break ends the search; with no match nothing changes.
                        foreach (DeviceBindingViewModel device in this.DeviceList)
                        {
                            if (device.SerialNumber.Equals(message.Message.SerialNumber))
                            {
                                device.Update();
                                break;
                            }
                        }
                        // A twin update returns here and skips the relayout; every other event
                        // falls through to UpdateUILayout.
                        return;
                    default:
                        break;
                }
                UpdateUILayout();
                    
            });
        }

      

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // NetworkAvailabilityChanged is raised off the UI thread, and this call is safe from
            // there because UpdateUILayout does its own Dispatcher.Invoke.
            UpdateUILayout();
        }

        /// <summary>
        /// Rebuilds DeviceList from the published display list, keeping only models whose support
        /// type is one of the two BRIVERIA_PA values.
        /// </summary>
        private void UpdateDisplayChange(ProArtMessage<DisplayChangedMessage> message)
        {
            Dispatcher.Invoke(() =>
            {
                // Clearing first makes each message replace the whole list rather than merge into
                // it; earlier view models are dropped and rebuilt from the new list.
                DeviceList.Clear();

                var tempList = message.Message.CurrentList;
                foreach (var displayData in tempList)
                {
                    var ddcSUpport = DisplaySupportHelper.GetCalibrationSupportType(displayData.ModelName);
                    if (ddcSUpport == DisplaySupportHelper.DDCSupportType.BRIVERIA_PANonSupportDDC ||
                        ddcSUpport == DisplaySupportHelper.DDCSupportType.BRIVERIA_PASupportDDC
                        )
                    {
                        // Displays are not deduplicated, so two entries with the same serial
                        // number each get their own view model. The page passes itself to each
                        // view model.
                        DeviceList.Add(new DeviceBindingViewModel(displayData.ModelName, displayData.SerialNumber, this, _messageCenter, _logger, _massDepolyFlag));
                    }
                }
                // Reassigns the same collection on every message.
                DeviceListView.ItemsSource = DeviceList;

                UpdateUILayout();
            });
        }

        public bool? ShowMessageDialog(string title, string message, MessageBoxButton buttonType,
            string positiveText = "Ok", string negativeText = "No", string cancelText = "Cancel")
        {
            // Modal dialog owned by the window hosting this page; the caller blocks until it
            // closes and then reads its DialogResult.
            var dialog = new MessageDialog(false, this._messageCenter)
            {
                Title =  title , 
                Message = message,
                ButtonType = buttonType,
                PositiveText = positiveText,
                NegativeText = negativeText,
                CancelText = cancelText,
                Owner = Window.GetWindow(this)
            };
            dialog.ShowDialog();
            return dialog.DialogResult;
        }

        public bool?[] ShowRequestUnlockDialog(bool taskLock, bool osdLock)
        {
            // Slot 0 holds the dialog result, and slots 1 and 2 hold the task and profile lock
            // choices. Slots 1 and 2 are filled only when slot 0 is true. For example, a cancelled
            // dialog yields a false or null first slot followed by two nulls.
            bool?[] result = new bool?[3];
            RequestUnlockDailog dialog = new RequestUnlockDailog(taskLock, osdLock)
            {
                Owner = Window.GetWindow(this)
            };
            dialog.ShowDialog();
            result[0] = dialog.DialogResult;
            if(dialog.DialogResult == true)
            {
                result[1] = dialog.TaskLock;
                result[2] = dialog.ProfileLock;
            }

            return result;
        }


        public bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }


        public bool IsAIOTAvaliable()
        {
            // An empty CusID means there is no cloud login, and no dialog is shown.
            if (string.IsNullOrEmpty(AppConfigHelper.CusID))
            {
                return false;
            }
            else
            {
                bool policyAgreement = AppConfigHelper.PrivacyPolicyAgreement;
                // If the policy is already agreed, the method returns true without showing any
                // dialog.
                if (!policyAgreement)
                {
                    var dialog = new PrivacyPolicyDialog(this._messageCenter, this._logger)
                    {
                        Owner = Window.GetWindow(this)
                    };
                    dialog.ShowDialog();

                    if (dialog.DialogResult == true)
                    {
                        // Accepting the dialog is not enough: the stored agreement flag is read
                        // again. If it is still false, the app is sent to the color calibration
                        // page and false is returned.
                        if (!AppConfigHelper.PrivacyPolicyAgreement)
                        {
                            _messageCenter.Publish(
                                source: this,
                                payload: new ZenviVelPageMessage
                                {
                                    SetPage = ZenviVelPageMessage.PageIndex.ColorCalibration
                                });
                            return false;
                        }
                        else
                        {
                            // The EULA dialog appears only after agreement is confirmed. Its
                            // result is not checked, so true is returned however it closes.
                            var eulaDialog = new EulaDialog()
                            {
                                Owner = Window.GetWindow(this)
                            };

                            eulaDialog.ShowDialog();
                        }
                    }
                    else
                    {
                        // Declining or closing the policy dialog also leaves this page for color
                        // calibration.
                        _messageCenter.Publish(
                                source: this,
                                payload: new ZenviVelPageMessage
                                {
                                    SetPage = ZenviVelPageMessage.PageIndex.ColorCalibration
                                });
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// The checks run in a fixed order, and the first failing one decides the view. For
        /// example, two devices, a working network and an empty CusID show the login panel. Zero
        /// devices show the no-display panel even without a network.
        /// </summary>
        public void UpdateUILayout()
        {
            Dispatcher.Invoke(() =>
            {
                if (DeviceList.Count == 0)
                {
                    this.NoDisplayPanel.Visibility = Visibility.Visible;
                    this.NoNetworkPanel.Visibility = Visibility.Collapsed;
                    this.NoLoginPanel.Visibility = Visibility.Collapsed;
                    this.DeviceListView.Visibility = Visibility.Collapsed;
                    return;
                }

                // IsAIOTAvaliable runs only when devices exist and the network is up. Any
                // relayout, such as one after a display change or a network change, can therefore
                // open the policy dialog.
                if (!IsNetworkAvailable())
                {
                    this.NoDisplayPanel.Visibility = Visibility.Collapsed;
                    this.NoNetworkPanel.Visibility = Visibility.Visible;
                    this.NoLoginPanel.Visibility = Visibility.Collapsed;
                    this.DeviceListView.Visibility = Visibility.Collapsed;
                }
                else if (!IsAIOTAvaliable())
                {
                    this.NoDisplayPanel.Visibility = Visibility.Collapsed;
                    this.NoNetworkPanel.Visibility = Visibility.Collapsed;
                    this.NoLoginPanel.Visibility = Visibility.Visible;
                    this.DeviceListView.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.NoDisplayPanel.Visibility = Visibility.Collapsed;
                    this.NoNetworkPanel.Visibility = Visibility.Collapsed;
                    this.NoLoginPanel.Visibility = Visibility.Collapsed;
                    this.DeviceListView.Visibility = Visibility.Visible;
                }
            });
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed on each load, so the page receives display and AIOT messages only while
            // it is shown.
            this._messageCenter.Subscribe<DisplayChangedMessage>(this.UpdateDisplayChange, false);
            this._messageCenter.Subscribe<AIOTEventMessage>(this.AIOTEventHandler, true);

            // Every Loaded adds this handler, and the matching removal in Page_Unloaded keeps a
            // reloaded page from registering it twice.
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors Page_Loaded so an unloaded page stops reacting to messages and network
            // changes.
            this._messageCenter.Unsubscribe<DisplayChangedMessage>(this.UpdateDisplayChange);
            this._messageCenter.Unsubscribe<AIOTEventMessage>(this.AIOTEventHandler);
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
        }
    }
}
