/*
 * Shows the edited appointment for confirmation as the final step of the modify flow, with the
 * page bound to the appointment data itself. Complete sends an appointment usage event with that
 * data and closes the hosting window with DialogResult true. Back returns to the previous step, or
 * closes the window with DialogResult false when there is no history.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Appointment;
using ZenviVel.Calibrator;
using ZenviVel.CustomComponent;
using ZenviVel.Dialogs;
using ZenviVel.Models;
using ZenviVel.ZenviVelCore;
using System.Windows;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// ModifyAppointmentConfirmPage.xaml 的互動邏輯
    /// </summary>
    public partial class ModifyAppointmentConfirmPage : Page
    {
        private AppointmentFlowData appointmentFlowData;
        private Microsoft.Extensions.Logging.ILogger logger;
        public ModifyAppointmentConfirmPage(int currentStep, AppointmentFlowData appointmentFlowData, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            this.appointmentFlowData = appointmentFlowData;
            this.logger = logger;
            this.StepIndicator.StepsSource = appointmentFlowData.AppointmentSteps;
            this.StepIndicator.CurrentStep = currentStep;
            // Bindings read AppointmentData directly, not properties of the page.
            this.DataContext = appointmentFlowData.AppointmentData;
        }

        private void CompleteButton_Click(object sender, RoutedEventArgs e)
        {
            ZenviVel.Utilities.AppEventManager.Instance.SendAppointmentUsageEvent(appointmentFlowData.AppointmentData);

            // Setting DialogResult on a window shown modally closes it and returns true to the
            // ShowDialog caller.
            Window.GetWindow(this).DialogResult = true;
        }

        /// <summary>
        /// With no back history, closes the hosting ModifyAppointmentDialog without saving, the
        /// counterpart of Complete.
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
