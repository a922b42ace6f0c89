/*
 * Provides the content of a taskbar balloon that shows an error Title and Message. Clicking the
 * balloon closes it, and moving the mouse over it restarts its close timer. Once the balloon has
 * begun closing, hovering no longer restarts the timer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using H.NotifyIcon;

namespace ZenviVel.ProArtAgentApp
{
    /// <summary>
    /// AgentErrorBallon.xaml 的互動邏輯
    /// </summary>
    public partial class AgentErrorBallon : UserControl
    {
        /// <summary>
        /// OnBalloonClosing sets this and UserControl_MouseEnter reads it. Nothing clears it
        /// afterward.
        /// </summary>
        private bool _isClosing = false;
        public AgentErrorBallon()
        {
            InitializeComponent();
            // Pointing DataContext at the control itself lets the XAML bindings to Title and
            // Message read these dependency properties.
            DataContext = this;
            TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
        }

        /// <summary>
        /// Title defaults to the text "Title", and Message defaults to an empty string.
        /// </summary>
        private static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(AgentErrorBallon), new PropertyMetadata("Title"));
        private static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(AgentErrorBallon), new PropertyMetadata(""));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var taskbar = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbar.CloseBalloon();
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_isClosing) return;
            var taskbar = TaskbarIcon.GetParentTaskbarIcon(this);
            taskbar.ResetBalloonCloseTimer();
        }

        /// <summary>
        /// Leaving Handled false lets the close go ahead. The flag set next then keeps MouseEnter
        /// from resetting the timer of a balloon that is already closing.
        /// </summary>
        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            e.Handled = false;
            _isClosing = true;
        }
    }
}
