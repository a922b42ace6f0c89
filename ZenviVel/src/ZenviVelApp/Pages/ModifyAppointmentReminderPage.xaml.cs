/*
 * Shows the appointment's reminder settings as one step of the modify flow, with the page bound to
 * AppointmentData. Next moves to the warmup step, and Back returns to the previous step or closes
 * the dialog without saving.
 */
using ZenviVel.CustomComponent;
using ZenviVel.Models;
using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// ModifyAppointmentReminderPage.xaml 的互動邏輯
    /// </summary>
    public partial class ModifyAppointmentReminderPage : Page
    {
        private AppointmentFlowData appointmentFlowData;
        private Microsoft.Extensions.Logging.ILogger logger;
        public ModifyAppointmentReminderPage(int currentStep, AppointmentFlowData appointmentFlowData, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            this.appointmentFlowData = appointmentFlowData;
            this.logger = logger;
            this.StepIndicator.StepsSource = appointmentFlowData.AppointmentSteps;
            this.StepIndicator.CurrentStep = currentStep;
            // Bindings edit the shared AppointmentData in place, so later steps see the changes
            // without copying.
            this.DataContext = this.appointmentFlowData.AppointmentData;
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // Forward history holds the warmup page already visited, state included, so it is
            // reused instead of building a new page one step further.
            if (this.NavigationService.CanGoForward)
            {
                this.NavigationService.GoForward();
            }
            else
                this.NavigationService.Navigate(new ModifyAppointmentWarmupPage(StepIndicator.CurrentStep + 1, appointmentFlowData, logger));

        }

        /// <summary>
        /// With no back history, the hosting ModifyAppointmentDialog is closed without saving.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
            else
                Window.GetWindow(this).DialogResult = false;
        }
    }
}
