/*
 * Modal window that sets its dialog result to true when its button is clicked and can be dragged
 * by its border.
 */
namespace ZenviVel.Dialogs
{
    using System.Windows.Input;
    using System.Windows;

    public partial class EulaDialog : Window
    {

        public EulaDialog()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which is why it runs from this handler.
            DragMove();
        }
    }
}
