/*
 * Asks which of the task lock and the OSD profile lock to release; each check box is enabled only
 * when that lock is set, and the public fields carry the answers back.
 */
using System.Windows;
using System.Windows.Input;

namespace ZenviVel.Dialogs
{
    /// <summary>
    /// RequestUnlockDailog.xaml 的互動邏輯
    /// </summary>
    public partial class RequestUnlockDailog : Window
    {
        /// <summary>
        /// Stay null unless the matching check box was enabled and the positive button was pressed;
        /// then they hold its IsChecked value.
        /// </summary>
        public bool? TaskLock;
        public bool? ProfileLock;
        public RequestUnlockDailog(bool taskLock, bool profileLock)
        {
            InitializeComponent();

            UnlockTaskCheckBox.IsEnabled = taskLock;
            UnlockOsdProfileCheckBox.IsEnabled = profileLock;
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void PositiveButton_Click(object sender, RoutedEventArgs e)
        {
            if (UnlockTaskCheckBox.IsEnabled) TaskLock = UnlockTaskCheckBox.IsChecked;
            if (UnlockOsdProfileCheckBox.IsEnabled) ProfileLock = UnlockOsdProfileCheckBox.IsChecked;

            DialogResult = true;
        }

        private void NegativeButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
