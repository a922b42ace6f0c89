/*
 * A dialog renames, or resets the name of, one of three user modes on a connected monitor, and
 * mirrors a successful change into the DisplayConfigSetting before saving it. The mode value, 1 to
 * 3, picks the title text and which alias property is changed; mode 3 is sent to the device as
 * mode number 20. Save and Reset each refresh the setting, connect, send one command and
 * disconnect, then close with DialogResult set to the outcome.
 */
using ZenviVel.Models;
using ZenviVel.ZenviVelCore;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace ZenviVel.Dialogs
{
    /// <summary>
    /// UserModeRenameDialog.xaml 的互動邏輯
    /// </summary>
    public partial class UserModeRenameDialog : Window, INotifyPropertyChanged
    {
        public int TextMaxLength
        {
            get => _textMaxLength;
            // The setter pushes the limit to the text box and raises a change notice; the default
            // of 15 applies only until the constructor assigns a value.
            set
            {
                _textMaxLength = value;
                NewAliasTextBox.MaxLength = _textMaxLength;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        private int _mode = 0;

        private DisplayConfigSetting _setting;
        private ICalibrationControl _calibrationControl;
        private int _textMaxLength = 15;

        /// <summary>
        /// maxRenameLength is applied through the TextMaxLength setter, which updates the text box
        /// and raises the change notice.
        /// </summary>
        public UserModeRenameDialog(int mode, DisplayConfigSetting setting, ICalibrationControl calibrationControl, int maxRenameLength)
        {
            InitializeComponent();
            DataContext = this;

            _mode = mode;
            _setting = setting;
            _calibrationControl = calibrationControl;
            // This runs after InitializeComponent, because the setter writes to NewAliasTextBox,
            // which exists only once the XAML has loaded.
            TextMaxLength = maxRenameLength;

            // A mode other than 1 to 3 leaves the title as defined in XAML.
            switch(_mode)
            {
                case 1:
                    TitleTextBlock.Text = string.Format(global::ZenviVel.Language.Resource.string_rename_usermode_title, 1);
                    break;
                case 2:
                    TitleTextBlock.Text = string.Format(global::ZenviVel.Language.Resource.string_rename_usermode_title, 2);
                    break;
                case 3:
                    TitleTextBlock.Text = string.Format(global::ZenviVel.Language.Resource.string_rename_usermode_title, 3);
                    break;
            }
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void NewAliasTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Only ASCII letters, digits and whitespace are allowed: "Game 2" passes, while
            // "Game-2" disables Save and shows the warning because of the hyphen.
            Regex regex = new Regex("[^a-zA-Z0-9\\s]");

            SaveButton.IsEnabled = true;
            if (regex.IsMatch(NewAliasTextBox.Text))
            {
                SaveButton.IsEnabled = false;
                NonWordCharacterWarning.Visibility = Visibility.Visible;
            }
            else
            {
                SaveButton.IsEnabled = true;
                NonWordCharacterWarning.Visibility = Visibility.Collapsed;
            }


            // Empty text disables Save even though the pattern matches nothing; text made only of
            // spaces still enables it.
            if (NewAliasTextBox.Text.Length == 0)
            {
                SaveButton.IsEnabled = false;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog without sending any command to the monitor.
            this.DialogResult = true;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Refreshing first means the model name and serial number used to connect are current.
            _setting.Refresh();
            bool result = true;

            result = _calibrationControl.ConnectMonitor(_setting.ModelName, _setting.SerialNumber, true);
            if (result)
            {
                // The local alias is updated and saved only when the device accepts the rename;
                // mode 3 uses device mode 20.
                switch(_mode)
                {
                    case 1:
                        result = _calibrationControl.RenameUserMode(1, NewAliasTextBox.Text);
                        if (result)
                        {
                            _setting.UserMode1Alias = NewAliasTextBox.Text;
                            _setting.SaveMonitorModel();
                        }
                        break;
                    case 2:
                        result = _calibrationControl.RenameUserMode(2, NewAliasTextBox.Text);
                        if (result)
                        {
                            _setting.UserMode2Alias = NewAliasTextBox.Text;
                            _setting.SaveMonitorModel();
                        }
                        break;
                    case 3:
                        result = _calibrationControl.RenameUserMode(20, NewAliasTextBox.Text);
                        if (result)
                        {
                            _setting.UserMode3Alias = NewAliasTextBox.Text;
                            _setting.SaveMonitorModel();
                        }
                        break;
                }

            }
            // DisconnectMonitor runs whether or not the connection or the rename succeeded.
            _calibrationControl.DisconnectMonitor();
            this.DialogResult = result;


        }

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            _setting.Refresh();
            int mode = _mode;
            // Mode 3 is mapped to device mode 20, as in SaveButton_Click.
            if (_mode == 3)
            {
                mode = 20;
            }
            bool result = true;

            result = _calibrationControl.ConnectMonitor(_setting.ModelName, _setting.SerialNumber, true);
            if (result)
            {
                result = _calibrationControl.ResetUserModeRename(mode);
                if (result)
                {
                    _setting.Refresh();
                    switch (_mode)
                    {
                        case 1:
                            // A null alias clears the local name, and it is saved only after the
                            // device reset succeeds.
                            _setting.UserMode1Alias = null;
                            break;
                        case 2:
                            _setting.UserMode2Alias = null;
                            break;
                        case 3:
                            _setting.UserMode3Alias = null;
                            break;
                    }
                    _setting.SaveMonitorModel();
                }

            }
            // The monitor is disconnected on every path, and the dialog closes with the final
            // result.
            _calibrationControl.DisconnectMonitor();
            this.DialogResult = result;
        }
    }
}
