/*
 * Shows one wizard step whose controls bind straight to the shared AppointmentData through the
 * DataContext, so changes made through those bindings take effect without a save step. Next always
 * creates a new confirm page one step further on, and Back goes back or ends the flow.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Models;
using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.ZenviVelApp.Pages {
    /// <summary>
    /// ModifyAppointmentWarmupPage.xaml 的互動邏輯
    /// </summary>
    public partial class ModifyAppointmentWarmupPage : Page {
        private AppointmentFlowData appointmentFlowData;
        private ILogger logger;

        public ModifyAppointmentWarmupPage(int currentStep, AppointmentFlowData appointmentFlowData, ILogger logger) {
            InitializeComponent();
            this.appointmentFlowData = appointmentFlowData;
            this.logger = logger;
            StepIndicator.StepsSource = appointmentFlowData.AppointmentSteps;
            StepIndicator.CurrentStep = currentStep;
            // The binding target is the AppointmentData object inside the flow data, not the page,
            // so the XAML here cannot reach any page members through its bindings.
            DataContext = appointmentFlowData.AppointmentData;
        }

        private void NextButton_Click(object sender, RoutedEventArgs e) {
            // No forward-history check is made, so each click builds a new confirm page from the
            // current flow data.
            NavigationService.Navigate(new ModifyAppointmentConfirmPage(StepIndicator.CurrentStep + 1, appointmentFlowData, logger));
        }

        /// <summary>
        /// When there is no back history, as when the page is reached directly, it closes the
        /// hosting ModifyAppointmentDialog without saving.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e) {
            if (NavigationService.CanGoBack) {
                NavigationService.GoBack();
            } else {
                Window.GetWindow(this).DialogResult = false;
            }
        }
    }
}
