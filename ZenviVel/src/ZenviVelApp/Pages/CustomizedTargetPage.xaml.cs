/*
 * Lists the saved customized calibration targets that match the calibration kind of the current
 * monitor model. The user can apply one through the main window or delete the checked ones.
 * UpdateTargetList builds one view model per matching target at construction and takes the lock
 * state from the monitor's stored display setting. The checkbox handlers keep Delete enabled while
 * any row is checked. A confirmed delete rewrites the file with the targets of the other kind plus
 * this view's unchecked targets, and removes the checked rows from the list.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.CalibrationTarget;
using ZenviVel.ViewModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection.Metadata;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ZenviVel.Language;
using ZenviVel.Models;
using ZenviVel.MessageBroker;
using ZenviVel.Dialogs;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// CustomizedTargetPage.xaml 的互動邏輯
    /// </summary>
    public partial class CustomizedTargetPage : Page
    {
        /// <summary>
        /// Bound to the list view in UpdateTargetList; the delete logic reads each row's IsChecked
        /// from these view models.
        /// </summary>
        public ObservableCollection<CustomizedTargetViewModel> CustomizedTargetList { get; } = new ObservableCollection<CustomizedTargetViewModel>();

        private string _modelName;
        private string _serialNumber;
        private ILogger _logger;
        private IProArtMessageCenter _messageCenter;

        public CustomizedTargetPage(string modelName, string serialNumber, IProArtMessageCenter messageCenter, ILogger logger)

        {
            InitializeComponent();

            _modelName = modelName;
            _serialNumber = serialNumber;
            _messageCenter = messageCenter;
            _logger = logger;
            UpdateTargetList();
        }

        private void UIScrollView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        private void ContentScrollView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }

        private void UpdateTargetList()
        {
            // Cleared first so that a repeated call does not add the same targets twice.
            this.CustomizedTargetList.Clear();

            // The two PA support types list only hardware-calibration targets. Every other type lists
            // only software-calibration targets, so each target shows under one kind of display.
            DisplaySupportHelper.DDCSupportType ddcSupport = DisplaySupportHelper.GetCalibrationSupportType(_modelName);

            // Null when no setting is stored for this model and serial; every row is then unlocked
            // and enabled.
            DisplayConfigSetting? displayConfigSetting = DisplayConfigSetting.GetMonitorSetting(_modelName, _serialNumber);

            // Read from the file on each call, so the list reflects what is currently saved.
            List<CustomizedTarget> targetList = CustomizedTargetHelper.LoadFromFile();

            foreach (var target in targetList)
            {
                // The continue inside the switch skips to the next target in the foreach; for
                // example, a software target under a PASupportDDC model is never added.
                switch (ddcSupport)
                {
                    case DisplaySupportHelper.DDCSupportType.BRIVERIA_PASupportDDC:
                    case DisplaySupportHelper.DDCSupportType.BRIVERIA_PANonSupportDDC:
                        if (target.TargetType != CalibrationTargetType.HardwareCalibration)
                            continue;
                        break;
                    default:
                        if (target.TargetType != CalibrationTargetType.SwoftwareCalibration)
                            continue;
                        break;
                }

                // With a stored setting whose TaskLock is true, each row gets IsLocked true and
                // IsEnabled false; when TaskLock is false, rows are unlocked and enabled.
                if (displayConfigSetting == null)
                    this.CustomizedTargetList.Add(new CustomizedTargetViewModel() { IsChecked = false, IsLocked = false, IsEnabled = true, Target = target });
                else
                    this.CustomizedTargetList.Add(new CustomizedTargetViewModel() { IsChecked = false, IsLocked = displayConfigSetting.TaskLock, IsEnabled = !displayConfigSetting.TaskLock, Target = target });
            }

            this.CustomizedTargetListView.ItemsSource = this.CustomizedTargetList;
        }

        private void ApplyTargetButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                Button button = sender as Button;
                if (button.DataContext != null)
                {
                    // The button's DataContext is the row's view model, and the main window loads
                    // the target by its Name.
                    CustomizedTarget target = (button.DataContext as CustomizedTargetViewModel).Target;
                    (Window.GetWindow(this) as ZenviVelMainWindow).LoadedCustomizedTarget(target.Name);
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Any newly checked row is enough to allow deletion.
            this.DeleteTargetButton.IsEnabled = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Every row is scanned because other rows may still be checked; with three checked and
            // one unchecked, two remain and Delete stays enabled.
            foreach (CustomizedTargetViewModel viewModel in this.CustomizedTargetList)
            {
                if (viewModel.IsChecked)
                {
                    this.DeleteTargetButton.IsEnabled = true;
                    return;
                }
            }
            this.DeleteTargetButton.IsEnabled = false;
        }

        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Marks every listed row as checked.
            foreach (CustomizedTargetViewModel viewModel in this.CustomizedTargetList)
            {
                viewModel.IsChecked = true;
            }
            this.DeleteTargetButton.IsEnabled = true;
        }

        private void SelectAllCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Clears every row, so nothing is left to delete and the button is disabled.
            foreach (CustomizedTargetViewModel viewModel in this.CustomizedTargetList)
            {
                viewModel.IsChecked = false;
            }
            this.DeleteTargetButton.IsEnabled = false;
        }

        private void DeleteTargetButton_Click(object sender, RoutedEventArgs e)
        {
            ZenviVelMainWindow mainWindow = Window.GetWindow(this) as ZenviVelMainWindow;
            MessageDialog showDialog = new MessageDialog(false, _messageCenter)
            {
                Title = Resource.string_delete_confirm,
                Message = Resource.string_confirm_delete_target,
                ButtonType = MessageBoxButton.YesNo,
                PositiveText = Resource.string_delete,
                NegativeText = Resource.string_cancel,
                Owner = Window.GetWindow(this),
            };
            // The filter is shown behind the dialog and hidden again after the dialog, whether the
            // user confirms or cancels.
            mainWindow.ShowCalibratingFilter(true, string.Empty);
            showDialog.ShowDialog();
            // DialogResult is nullable; only an explicit true deletes, while No or closing the
            // dialog leaves the file unchanged.
            if (showDialog.DialogResult == true)
            {
                this.Cursor = Cursors.Wait;
                DisplaySupportHelper.DDCSupportType ddcSupport = DisplaySupportHelper.GetCalibrationSupportType(_modelName);
                // Uses the same rule as UpdateTargetList to work out which target type this view
                // is showing.
                CalibrationTargetType shownType = (ddcSupport == DisplaySupportHelper.DDCSupportType.BRIVERIA_PASupportDDC || ddcSupport == DisplaySupportHelper.DDCSupportType.BRIVERIA_PANonSupportDDC)
                    ? CalibrationTargetType.HardwareCalibration : CalibrationTargetType.SwoftwareCalibration;
                // Starts from the saved targets of the other type; with 2 hardware and 3 software
                // targets on a software model, it begins with the 2 hardware ones.
                List<CustomizedTarget> newTargetList = CustomizedTargetHelper.LoadFromFile().Where(t => t.TargetType != shownType).ToList();
                // Iterates over a copy because checked rows are removed from the collection during
                // the loop.
                foreach (CustomizedTargetViewModel viewModel in this.CustomizedTargetList.ToArray())
                {
                    if (viewModel.IsChecked)
                    {
                        this.CustomizedTargetList.Remove(viewModel);
                        // Checked targets are only dropped from the view and are not added to the
                        // new list; with one of three software rows checked, the saved file holds
                        // 2 hardware and 2 software targets.
                        continue;
                    }
                    else
                    {
                        // The file is rewritten with the unchecked targets of this view.
                        // Targets filtered out for a different calibration type are reloaded
                        // from the file and kept in the saved file.
                        if (viewModel.Target != null)
                            newTargetList.Add(viewModel.Target);
                    }
                }
                //Save
                CustomizedTargetHelper.SaveToFile(newTargetList, _logger);
                // Reset only on the confirmed path, after SaveToFile returns.
                this.Cursor = Cursors.Arrow;
            }
            mainWindow.ShowCalibratingFilter(false, string.Empty);
        }
    }
}
