/*
 * Shows a summary of a user-mode calibration target and lets the user save it under a new name in
 * the stored list of customized targets. The list is read once when the dialog is created. The
 * constructor fills the gamma and white-point texts from the target, and SaveButton_Click checks
 * the name, appends the new entry and writes the whole list back. On success SaveTargetName holds
 * the saved name and the dialog closes with a true result; Skip closes with false.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.CalibrationTarget;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ZenviVel.DataType;

namespace ZenviVel.Dialogs
{
    /// <summary>
    /// SaveCustomizedTargetDialog.xaml 的互動邏輯
    /// </summary>
    public partial class SaveCustomizedTargetDialog : Window
    {
        private readonly ILogger? _logger;

        /// <summary>
        /// Read when the dialog is constructed, so the duplicate check only sees names stored at
        /// that moment.
        /// </summary>
        private List<CustomizedTarget> _targetList = CustomizedTargetHelper.LoadFromFile(null);

        public string SaveTargetName { get; private set; } = string.Empty;
        public UserModeTarget CurrentTarget { get; set; }
        public SaveCustomizedTargetDialog(UserModeTarget target, ILogger? logger = null)
        {
            InitializeComponent();
            _logger = logger;
            CurrentTarget = target;
            DataContext = CurrentTarget;

            if (CurrentTarget.EOTF == EOTF.Gamma)
            {
                TextBlock_Gamma.Visibility = Visibility.Visible;
                // Gamma appears only for a gamma EOTF, with two decimals and a leading space, e.g.
                // 2.2 becomes " 2.20".
                TextBlock_Gamma.Text = " " + CurrentTarget.Gamma.ToString("F2");
            }
            else
            {
                TextBlock_Gamma.Visibility = Visibility.Collapsed;
            }

            switch (target.WhitePointType)
            {
                case WhitePointTargetType.StanardValue:
                    var standard = WhitePointStandard.WhitePointStandardDict[target.WhiteStandard];
                    // A null entry falls back to D65; the coordinates show four decimals.
                    if (standard is null)
                    {
                        standard = WhitePointStandard.WhitePointStandardDict[WhitePointStandardValue.D65];
                    }
                    WhitePointDetail.Text = $"{standard.StandardName} ({standard.ColorCoordinate.X.ToString("F4")}, {standard.ColorCoordinate.Y.ToString("F4")})";
                    break;
                case WhitePointTargetType.ColorCoordinate:
                    WhitePointDetail.Text = $"({target.CustomizedColorTarget.X.ToString("F4")}, {target.CustomizedColorTarget.Y.ToString("F4")})";
                    break;
                case WhitePointTargetType.ColorTemperature:
                    WhitePointDetail.Text = $"{target.ColorTemperature}K";
                    break;
                default:
                    break;
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty name and a duplicate name both reveal the same error text by raising its
            // opacity, and the dialog stays open.
            if (string.IsNullOrEmpty(TextBox_TargetName.Text))
            {
                TextBlock_Error.Opacity = 1;
            }
            else
            {
                var newTarget = new CustomizedTarget(CurrentTarget);
                newTarget.Name = TextBox_TargetName.Text;

                foreach (var target in _targetList)
                {
                    // Equals is case-sensitive, so names that differ only in case are both
                    // accepted.
                    if (target.Name.Equals(newTarget.Name))
                    {
                        TextBlock_Error.Opacity = 1;
                        return;
                    }
                }

                _targetList.Add(newTarget);
                // The whole list, earlier entries included, is written back.
                CustomizedTargetHelper.SaveToFile(_targetList, _logger);
                SaveTargetName = newTarget.Name;
                this.DialogResult = true;
            }
        }
    }
}
