/*
 * Final step of an appointment wizard. It binds the collected AppointmentData as the data context
 * and shows a step indicator. On completion it stamps the appointment, optionally names an unnamed
 * custom target, saves it, sends a usage event and registers it with the task scheduler helper.
 * Back navigation uses the frame's journal when it can, and otherwise returns the main window to
 * the calibration target page. After a successful upsert the journal is cleared and the main
 * window switches to the appointment page. On failure the user stays here with an error dialog and
 * can try again.
 */
using ZenviVel.CustomComponent;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using ZenviVel.Utilities;
using System.Windows.Navigation;
using ZenviVel.Models;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// Interaction logic for AppointmentConfirmPage.xaml
    /// </summary>
    public partial class AppointmentConfirmPage : Page
    {
        /// <summary>
        /// Shared with the wizard's other pages; this page reads its step list and writes into its
        /// AppointmentData.
        /// </summary>
        private AppointmentFlowData appointmentFlowData;
        private ILogger _logger;

        public AppointmentConfirmPage(int currentStep,
                                      AppointmentFlowData appointmentFlowData,
                                      ILogger logger)
        {
            InitializeComponent();
            this.appointmentFlowData = appointmentFlowData;
            StepIndicator.StepsSource = appointmentFlowData.AppointmentSteps;
            // currentStep is the index the caller assigns to this page within the shared step
            // list.
            StepIndicator.CurrentStep = currentStep;
            _logger = logger;
            DataContext = appointmentFlowData.AppointmentData;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
            else
            {
                (Window.GetWindow(this) as ZenviVelMainWindow).GoToCalibrationTargetPage();
            }
        }

        private async void CompleteButton_Click(object sender, RoutedEventArgs e)
        {
            // 填入預約資訊
            appointmentFlowData.AppointmentData.CreatedDate = DateTimeOffset.Now;
            // Both timestamps are rewritten on every completion, and LastExecuteDate uses MinValue
            // as its unset value.
            appointmentFlowData.AppointmentData.LastExecuteDate = DateTimeOffset.MinValue;

            // 是否要另外存取客製 target
            if (appointmentFlowData.AppointmentData.UserModeTarget != null && appointmentFlowData.AppointmentData.UserModeTarget.TargetName.Equals(string.Empty))
            {
                // Only an unnamed user-mode target prompts for a name. TargetName must be non-null
                // here, or Equals throws.
                var saveCustomizedTargetDialog = new SaveCustomizedTargetDialog(appointmentFlowData.AppointmentData.UserModeTarget, null);
                saveCustomizedTargetDialog.Owner = Window.GetWindow(this);
                saveCustomizedTargetDialog.ShowDialog();

                // If the dialog is cancelled, the target keeps its empty name and the appointment
                // is still saved.
                if (saveCustomizedTargetDialog.DialogResult == true)
                {
                    appointmentFlowData.AppointmentData.UserModeTarget.TargetName = saveCustomizedTargetDialog.SaveTargetName;

                }
            }

            // Saved before the scheduler call, so a scheduler failure still leaves the appointment
            // stored.
            appointmentFlowData.AppointmentData.SaveAppointment();

            Utilities.AppEventManager.Instance.SendAppointmentUsageEvent(appointmentFlowData.AppointmentData);

            // Falls back to the running application's base directory when the registry holds no
            // install path.
            var path = RegistryHelper.InstalledPath;
            if (string.IsNullOrEmpty(path))
            {
                path = AppDomain.CurrentDomain.BaseDirectory;
            }

            var result = await TaskSchedulerHelper.Instance.AddModifyAppointment(path, appointmentFlowData.AppointmentData);
            // On failure the page stays open, so Complete can be pressed again.
            if (result == false)
            {
                _logger.LogError("Upsert appointment failed.\n{Appointment}", JsonConvert.SerializeObject(appointmentFlowData.AppointmentData, Formatting.Indented));
                var dialog = new MessageDialog(false, null)
                {
                    Title = Resource.string_error,
                    Message = "Can't update appointments. Please try again.",
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                dialog.ShowDialog();
            }
            else
            {
                _logger.LogInformation("Upsert appointment success.\n{Appointment}", JsonConvert.SerializeObject(appointmentFlowData.AppointmentData, Formatting.Indented));
                // Must run while this page is still attached, because it relies on
                // Window.GetWindow(this) and this page's NavigationService.
                GoToFirstPage();
                (Window.GetWindow(this) as ZenviVelMainWindow).GoToAppointmentPage();
            }
        }

        private void GoToFirstPage()
        {
            (Window.GetWindow(this) as ZenviVelMainWindow).GoToCalibrationTargetPage();

            // RemoveBackEntry returns null once the journal is empty. The loop therefore clears
            // every back entry, and Back cannot return into the finished wizard.
            var entry = this.NavigationService.RemoveBackEntry();
            while (entry != null)
            {
                entry = this.NavigationService.RemoveBackEntry();
            }
        }
    }
}
