using System;
using System.Windows;
using System.Windows.Input;
using ZenviVel.CustomComponent;
using ZenviVel.Language;
using ZenviVel.MessageBroker;

namespace ZenviVel.Dialogs
{
    /// <summary>
    /// The app's modal message box. ButtonType picks the buttons as MessageBox does: OK shows the
    /// positive button, OKCancel adds Cancel, YesNo shows positive and negative, YesNoCancel all
    /// three. The positive button closes with DialogResult true, the other two with false. Links
    /// written as &lt;a href="..."&gt;text&lt;/a&gt; in the message become clickable.
    /// </summary>
    public partial class MessageDialog : Window
    {
        private readonly IProArtMessageCenter _messageCenter;
        private MessageBoxButton _buttonType = MessageBoxButton.OK;

        public MessageDialog(IProArtMessageCenter messageCenter) : this(false, messageCenter)
        {
        }

        /// <param name="showCheckBox">Shows the "do not show again" check box; the caller reads it
        /// back through IsChecked after the dialog closes.</param>
        /// <param name="messageCenter">When given, the main window is dimmed while the dialog is
        /// open.</param>
        public MessageDialog(bool showCheckBox = false, IProArtMessageCenter messageCenter = null)
        {
            InitializeComponent();
            _messageCenter = messageCenter;
            DoNotShowAgainCheckBox.Visibility = showCheckBox ? Visibility.Visible : Visibility.Collapsed;
            PositiveButton.Content = Resource.string_ok;
            NegativeButton.Content = Resource.string_no;
            CancelButton.Content = Resource.string_cancel;
            UpdateButtons();
        }

        public string Message
        {
            get => TextBlockExt.GetFormattedText(MessageTextBlock);
            set => TextBlockExt.SetFormattedText(MessageTextBlock, value);
        }

        public MessageBoxButton ButtonType
        {
            get => _buttonType;
            set
            {
                _buttonType = value;
                UpdateButtons();
            }
        }

        public string PositiveText
        {
            get => PositiveButton.Content as string;
            set => PositiveButton.Content = value;
        }

        public string NegativeText
        {
            get => NegativeButton.Content as string;
            set => NegativeButton.Content = value;
        }

        public string CancelText
        {
            get => CancelButton.Content as string;
            set => CancelButton.Content = value;
        }

        /// <summary>
        /// State of the "do not show again" check box; false when the box is not shown.
        /// </summary>
        public bool IsChecked => DoNotShowAgainCheckBox.IsChecked == true;

        private void UpdateButtons()
        {
            NegativeButton.Visibility = _buttonType == MessageBoxButton.YesNo || _buttonType == MessageBoxButton.YesNoCancel
                ? Visibility.Visible : Visibility.Collapsed;
            CancelButton.Visibility = _buttonType == MessageBoxButton.OKCancel || _buttonType == MessageBoxButton.YesNoCancel
                ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _messageCenter?.Publish(this, new DialogFilterMessage(true));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _messageCenter?.Publish(this, new DialogFilterMessage(false));
        }

        private void PositiveButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void NegativeButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
