/*
 * Shows a display's scheduled appointments in two lists: local ones the user can check, modify and
 * delete, and cloud ones that are always marked locked. The constructor takes the model name and
 * serial number from the display, gives the model name to four converters from the page resources,
 * fills both lists and binds the page to itself. The cloud list is rebuilt when a device-twin
 * update arrives through the message center, and that subscription exists only between Loaded and
 * Unloaded. Edits go through ModifyAppointmentDialog, and deletions go through the task scheduler
 * helper and then the file helper.
 */
using ZenviVel.Appointment;
using ZenviVel.CustomComponent;
using ZenviVel.Dialogs;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ZenviVelApp.Converter;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using ZenviVel.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Extensions.Logging;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// AppointmentPage.xaml 的交互逻辑
    /// </summary>
    public partial class AppointmentPage : Page
    {
        /// <summary>
        /// Bound by the local list view and rebuilt from scratch by UpdateLocalAppointmentList, so
        /// every rebuild creates new unchecked rows and drops any earlier selection.
        /// </summary>
        public ObservableCollection<AppointmentViewModel> LocalAppointmentList { get; } = new ObservableCollection<AppointmentViewModel>();
        /// <summary>
        /// Cleared and refilled on each device-twin update; its rows are created with IsLocked set
        /// to true.
        /// </summary>
        public ObservableCollection<AppointmentViewModel> CloudAppointmentList { get; } = new ObservableCollection<AppointmentViewModel>();

        private string _modelName;
        private string _serialNumber;
        public ILogger _logger;
        private IDisplayModel _currentDisplay;
        private IProArtMessageCenter _messageCenter;
        /// <summary>
        /// Refers to a dialog only while ShowDialog is running, and is set back to null once the
        /// dialog closes.
        /// </summary>
        private ModifyAppointmentDialog? _modifyDialog = null;

        public AppointmentPage(IDisplayModel currentDisplay, IProArtMessageCenter messageCenter, ILogger logger)
        {
            InitializeComponent();
            _modelName = currentDisplay.ModelName;
            _serialNumber = currentDisplay.SerialNumber;
            _currentDisplay = currentDisplay;
            _logger = logger;
            _messageCenter = messageCenter;

            // These calls must come after InitializeComponent, because they read converters from
            // the page resources and set the visibility of named controls.
            this.UpdateConverterParameter();
            this.UpdateLocalAppointmentList();
            this.UpdateCloudAppointmentList();

            // The page is its own DataContext, so the XAML bindings can reach LocalAppointmentList
            // and CloudAppointmentList.
            this.DataContext = this;
        }

        private void AIOTMessageHandler(ProArtMessage<AIOTEventMessage> message)
        {
            // Messages that this page published itself are ignored.
            if (message.Source == this)
                return;

            // Dispatcher.Invoke runs the rebuild on the page's UI thread, which the bound
            // collection needs when the message is delivered from another thread.
            this.Dispatcher.Invoke(() =>
            {
                switch (message.Message.Event)
                {
                    // Only device-twin updates rebuild the cloud list, and every other AIOT event
                    // is ignored.
                    case AIOTEventMessage.AIOTEvent.DeviceTwinsUpdate:
                        UpdateCloudAppointmentList();
                        break;
                    default:
                        break;
                }
            });

        }

        private void SelectAllLocalAppointmentCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in LocalAppointmentList)
            {
                // Locked rows are skipped, so select-all checks only editable rows, while
                // unchecking below clears every row.
                if (!item.IsLocked)
                    item.IsChecked = true;
            }
        }

        private void SelectAllLocalAppointmentCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in LocalAppointmentList)
            {
                item.IsChecked = false;
            }
        }

        private void ModifyLocalAppointmentButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is its row's view model, and any other context
            // returns without opening a dialog.
            var appointmentVM = (sender as Button).DataContext as AppointmentViewModel;
            if (appointmentVM == null) return;

            // DialogFilterMessage(true) is published before the modal dialog opens and
            // DialogFilterMessage(false) after it closes, whether the edit was confirmed or
            // cancelled.
            _messageCenter.Publish(this, new DialogFilterMessage(true));
            _modifyDialog = new ModifyAppointmentDialog(appointmentVM.Data, _messageCenter, _logger);
            _modifyDialog.Owner = Window.GetWindow(this);
            _modifyDialog.ShowDialog();
            if(_modifyDialog.DialogResult == true)
            {
                // After a confirmed edit the list is reloaded from storage and the default view is
                // refreshed, so the changed values are shown.
                UpdateLocalAppointmentList();
                var collectionView = CollectionViewSource.GetDefaultView(LocalAppointmentListView.ItemsSource);
                collectionView.Refresh();
            }
            _modifyDialog = null;
            _messageCenter.Publish(this, new DialogFilterMessage(false));
        }

        private void LocalAppointmentListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel deltas usually come in steps of 120, so one notch moves the outer viewer by
            // 120 / 3 = 40 units, with a positive delta scrolling up. Marking the event handled
            // stops the inner list view from taking the wheel.
            ContentScrollView.ScrollToVerticalOffset(ContentScrollView.VerticalOffset - e.Delta / 3);
            e.Handled = true;
        }

        private async void DeleteLocalAppointmentButton_Click(object sender, RoutedEventArgs e)
        {
            MessageDialog dialog = new MessageDialog(false, _messageCenter)
            {
                Title = ZenviVel.Language.Resource.string_warning,
                Message = ZenviVel.Language.Resource.string_confirm_delete_appointment,
                ButtonType = MessageBoxButton.YesNo,
                Owner = Window.GetWindow(this),
                PositiveText = ZenviVel.Language.Resource.string_yes,
                NegativeText = ZenviVel.Language.Resource.string_no
            };
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                // ToArray takes a snapshot, so rows can be removed from the collection while the
                // loop is still running.
                foreach (var appointmentVM in LocalAppointmentList.ToArray())
                {
                    if (appointmentVM.IsChecked)
                    {
                        // Each checked row is processed in turn and awaited. Because of the &&
                        // operator, the file is deleted only if removing the scheduled task
                        // succeeded. The row leaves the list only when both steps succeed;
                        // otherwise an error is logged and the row stays.
                        if (await TaskSchedulerHelper.Instance.RemoveAppointment(appointmentVM.Data) && FileHelper.DeleteAppointment(appointmentVM.Data))
                        {
                            LocalAppointmentList.Remove(appointmentVM);
                        }
                        else
                            _logger.LogError("Delete Appointment " + appointmentVM.Data.ID + " failed.");
                    }
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checking any row's checkbox enables the delete button.
            DeleteLocalAppointmentButton.IsEnabled = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // The button stays enabled while any local row is still checked, and is disabled only
            // when none are.
            foreach (var appointmentVM in LocalAppointmentList)
            {
                if (appointmentVM.IsChecked)
                    return;
            }
            DeleteLocalAppointmentButton.IsEnabled = false;
        }

        private void UpdateConverterParameter()
        {
            // Each preset-mode converter is looked up by its resource key and given the current
            // model name.
            var presetModeIndexConverter = this.Resources["PresetModeIndexConverter"] as PresetModeIndexConverter;
            presetModeIndexConverter.ModelName = _modelName;
            var presetModeIndexEOTFConverter = this.Resources["PresetModeIndexEOTFConverter"] as PresetModeIndexEOTFConverter;
            presetModeIndexEOTFConverter.ModelName = _modelName;
            var presetModeIndexBrightnessConverter = this.Resources["PresetModeIndexBrightnessConverter"] as PresetModeIndexBrightnessConverter;
            presetModeIndexBrightnessConverter.ModelName = _modelName;
            var presetModeIndexColorTemperatureConverter = this.Resources["PresetModeIndexColorTemperatureConverter"] as PresetModeIndexColorTemperatureConverter;
            presetModeIndexColorTemperatureConverter.ModelName = _modelName;
        }

        private void UpdateLocalAppointmentList()
        {
            // The TaskLock flag of this monitor's setting decides which view of the local list is
            // shown.
            var monitorSetting = DisplayConfigSetting.GetMonitorSetting(_modelName, _serialNumber);
            bool lockState = monitorSetting.TaskLock;
            LocalAppointmentList.Clear();
            // When tasks are locked, the list, the enable path and the delete button are hidden,
            // the locked message and the disable path are shown, and the list is left empty.
            if (lockState)
            {
                LocalAppointmentListView.Visibility = Visibility.Collapsed;
                LocalAppointmentEnablePath.Visibility = Visibility.Collapsed;
                DeleteLocalAppointmentButton.Visibility = Visibility.Collapsed;
                LocalAppointmentListStackPanel.Visibility = Visibility.Collapsed;
                LocalAppointmentLockedTextBlock.Visibility = Visibility.Visible;
                LocalAppointmentDisablePath.Visibility = Visibility.Visible;
            }
            else
            {
                LocalAppointmentListView.Visibility = Visibility.Visible;
                DeleteLocalAppointmentButton.Visibility = Visibility.Visible;
                LocalAppointmentListStackPanel.Visibility = Visibility.Visible;
                LocalAppointmentEnablePath.Visibility = Visibility.Visible;
                LocalAppointmentLockedTextBlock.Visibility = Visibility.Collapsed;
                LocalAppointmentDisablePath.Visibility = Visibility.Collapsed;

                // Each stored appointment becomes an unchecked, unlocked row.
                var appointmentList = AppointmentHelper.GetAppointments(_modelName, _serialNumber, _logger);
                foreach (var appointment in appointmentList)
                {
                    LocalAppointmentList.Add(new AppointmentViewModel() { IsChecked = false, IsLocked = false, Data = appointment });
                }
            }
        }

        private void UpdateCloudAppointmentList()
        {
            CloudAppointmentList.Clear();
            // Cloud appointments are loaded only when AppConfigHelper.CusID is non-empty;
            // otherwise the cloud list stays empty.
            if (!string.IsNullOrEmpty(AppConfigHelper.CusID))
            {
                var appointmentList = AppointmentHelper.GetCloudAppointments(_serialNumber, _logger);
                foreach (var appointment in appointmentList)
                {
                    this.CloudAppointmentList.Add(new AppointmentViewModel() { IsChecked = false, IsLocked = true, Data = appointment });
                }
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing on Loaded and unsubscribing on Unloaded keeps the handler detached while
            // the page is not loaded, and subscribes it again if the page is loaded again.
            _messageCenter.Subscribe<AIOTEventMessage>(this.AIOTMessageHandler, skipPreviousMessage: true);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _messageCenter.Unsubscribe<AIOTEventMessage>(this.AIOTMessageHandler);
        }
    }
}
