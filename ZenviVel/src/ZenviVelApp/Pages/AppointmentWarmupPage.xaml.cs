/*
 * Shows the warm-up step of the appointment flow, with its controls bound straight to the shared
 * AppointmentData. Next opens the confirmation page one step further, passing on the same flow
 * data and logger; Back returns through the journal or, with no history, to the calibration target
 * page.
 */
using ZenviVel.Models;
using System.Windows;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// AppointmentWarmupPage.xaml 的互動邏輯
    /// </summary>
    public partial class AppointmentWarmupPage
    {
        /// <summary>
        /// Kept only to hand to the confirmation page.
        /// </summary>
        private AppointmentFlowData appointmentFlowData;
        private Microsoft.Extensions.Logging.ILogger _logger;
        /// <summary>
        /// Binds to AppointmentData itself, so the warm-up choice is read from and written to the
        /// shared appointment.
        /// </summary>
        public AppointmentWarmupPage(int currentStep, AppointmentFlowData appointmentFlowData, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            this.appointmentFlowData = appointmentFlowData;
            this.StepIndicator.StepsSource = appointmentFlowData.AppointmentSteps;
            this.StepIndicator.CurrentStep = currentStep;
            _logger = logger;
            this.DataContext = appointmentFlowData.AppointmentData;
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new AppointmentConfirmPage(StepIndicator.CurrentStep + 1, appointmentFlowData, _logger));
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // A page reached without journal history falls back to the main window's calibration
            // target page.
            if (NavigationService.CanGoBack)
                NavigationService.GoBack();
            else
            {
                var mainWindow = Window.GetWindow(this) as ZenviVelMainWindow;
                mainWindow.GoToCalibrationTargetPage();
            }
        }
    }
}
