/*
 * Reminder step of the appointment flow: it shows the shared step titles with this page's step
 * marked, and binds its controls to the appointment. Next reuses a forward journal entry when one
 * exists, or else creates the warm-up page at the next step number. Back goes back in the journal,
 * or with no history asks the main window to show the calibration target page.
 */
using ZenviVel.CustomComponent;
using ZenviVel.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Extensions.Logging;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// AppointmentReminderPage.xaml 的交互逻辑
    /// </summary>
    public partial class AppointmentReminderPage : Page
    {
        private AppointmentFlowData appointmentFlowData;
        private ILogger _logger;

        public AppointmentReminderPage(int currentStep, AppointmentFlowData appointmentFlowData, ILogger logger)
        {
            InitializeComponent();
            this.appointmentFlowData = appointmentFlowData;
            StepIndicator.StepsSource = appointmentFlowData.AppointmentSteps;
            StepIndicator.CurrentStep = currentStep;
            _logger = logger;

            // The DataContext is the appointment itself, not the surrounding flow data.
            this.DataContext = appointmentFlowData.AppointmentData;
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // Going forward reuses the journal entry left by an earlier Back, instead of creating
            // a new warm-up page.
            if (NavigationService.CanGoForward)
            {
                NavigationService.GoForward();
            }
            else
            {
                // The step number moves ahead by one: if this page shows step 3, the warm-up page
                // is created with step 4.
                NavigationService.Navigate(new AppointmentWarmupPage(StepIndicator.CurrentStep + 1, appointmentFlowData, _logger));
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            else
            {
                (Window.GetWindow(this) as ZenviVelMainWindow).GoToCalibrationTargetPage();
            }
        }

        private void NoAdditionalReminderRadioButton_Checked()
        {
        }
    }
}
