/*
 * Lets the user edit an existing calibration appointment. The constructor copies the given
 * appointment into a private flow object, Window_Loaded opens calibrator control for the monitor
 * and shows the first page of the edit flow, and Window_Closed saves and reschedules the result.
 * The flow pages share and change the flow object and the CalibrationControlManager. Saving
 * happens only when DialogResult is true, and the calibrator control is released on every close.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ZenviVel.Appointment;
using ZenviVel.CalibrationTarget;
using ZenviVel.Language;
using ZenviVel.Models;
using ZenviVel.MessageBroker;
using ZenviVel.ZenviVelApp.Pages;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using ZenviVel.ViewModel;
using PelneZaContracts.DataType;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ZenviVel.Dialogs
{
    /// <summary>
    /// Interaction logic for ModifyAppointmentDialog.xaml
    /// </summary>
    public partial class ModifyAppointmentDialog : Window
    {
        private CalibrationControlManager controlManager;

        private Microsoft.Extensions.Logging.ILogger _logger;

        /// <summary>
        /// Working copy that the flow pages edit; the AppointmentData passed to the constructor is
        /// read once in InitModifyAppointment and not kept.
        /// </summary>
        private AppointmentFlowData appointmentFlowData = new AppointmentFlowData();

        public ModifyAppointmentDialog(AppointmentData data, IProArtMessageCenter messageCenter, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            this._logger = logger;

            // Copying the appointment first means the flow data is filled before Window_Loaded
            // reads ModelName and SerialNumber from it.
            InitModifyAppointment(data);
            controlManager = new CalibrationControlManager(messageCenter);
        }

        private void InitModifyAppointment(AppointmentData appointment)
        {
            // Labels for the five steps of the edit flow, held in the shared flow data for the
            // pages to use.
            appointmentFlowData.AppointmentSteps = new List<string>()
            {
                Resource.string_connect_calibrator,
                Resource.string_set_an_appointment,
                Resource.string_set_reminder,
                Resource.string_monitor_warm_up,
                Resource.string_confirmation
            };

            this.appointmentFlowData.AppointmentData.ModelName = appointment.ModelName;
            this.appointmentFlowData.AppointmentData.SerialNumber = appointment.SerialNumber;
            this.appointmentFlowData.AppointmentData.UserModeTarget = appointment.UserModeTarget;
            this.appointmentFlowData.AppointmentData.PresetModeTargets = appointment.PresetModeTargets;

            // appointment info
            this.appointmentFlowData.AppointmentData.ID = appointment.ID;
            this.appointmentFlowData.AppointmentData.CalibratorName = appointment.CalibratorName;
            this.appointmentFlowData.AppointmentData.CalibratorProfile = appointment.CalibratorProfile;
            this.appointmentFlowData.AppointmentData.UseEmbeddedCalibratorBackup = appointment.UseEmbeddedCalibratorBackup;
            this.appointmentFlowData.AppointmentData.StartDate = appointment.StartDate;
            this.appointmentFlowData.AppointmentData.LastExecuteDate = appointment.LastExecuteDate;
            this.appointmentFlowData.AppointmentData.Repeat = appointment.Repeat;

            // WeeklyRepeat and MonthlyRepeat are rebuilt as new objects, so edits to their fields
            // in the flow do not reach the caller's instances; a null WeeklyRepeat or
            // MonthlyRepeat on the input throws NullReferenceException here.
            this.appointmentFlowData.AppointmentData.WeeklyRepeat = new WeeklyRepeat()
            {
                DayOfWeek = appointment.WeeklyRepeat.DayOfWeek,
                WeekInterval = appointment.WeeklyRepeat.WeekInterval
            };

            this.appointmentFlowData.AppointmentData.MonthlyRepeat = new MonthlyRepeat()
            {
                Day = appointment.MonthlyRepeat.Day,
                MonthInterval = appointment.MonthlyRepeat.MonthInterval
            };

            this.appointmentFlowData.AppointmentData.PostoneToNextWorkingDay = appointment.PostoneToNextWorkingDay;

            this.appointmentFlowData.AppointmentData.ActionAfterCalibration = appointment.ActionAfterCalibration;

            //Additional Reminder
            this.appointmentFlowData.AppointmentData.IsAdditionalReminder = appointment.IsAdditionalReminder;
            this.appointmentFlowData.AppointmentData.IsReminderFifteenMinute = appointment.IsReminderFifteenMinute;
            this.appointmentFlowData.AppointmentData.IsReminderThirtyMinute = appointment.IsReminderThirtyMinute;
            this.appointmentFlowData.AppointmentData.IsReminderOneHour = appointment.IsReminderOneHour;
            this.appointmentFlowData.AppointmentData.IsReminderTwoHour = appointment.IsReminderTwoHour;
            this.appointmentFlowData.AppointmentData.IsReminderOneDay = appointment.IsReminderOneDay;
            this.appointmentFlowData.AppointmentData.IsReminderTwoDay = appointment.IsReminderTwoDay;

            this.appointmentFlowData.AppointmentData.AutoWarmUp = appointment.AutoWarmUp;

            // Overwrites the LastExecuteDate copied above, so the edited appointment carries
            // DateTimeOffset.MinValue as its last run.
            this.appointmentFlowData.AppointmentData.LastExecuteDate = DateTimeOffset.MinValue;
        }

        /// <summary>
        /// As an async void handler, the save and scheduling run after the window has closed, and
        /// an exception from them is not caught here.
        /// </summary>
        private async void Window_Closed(object sender, EventArgs e)
        {
            // Runs before the result check so the calibrator is freed whether the edit was
            // confirmed or cancelled.
            this.controlManager.ReleaseResource();

            if (DialogResult == true)
            {
                // The appointment is saved before the scheduler call, so a scheduler failure below
                // does not undo the save.
                this.appointmentFlowData.AppointmentData.SaveAppointment();

                // Falls back to the running application's base directory when the registry gives a
                // null or empty install path.
                string path = RegistryHelper.InstalledPath;
                if (string.IsNullOrEmpty(path))
                {
                    path = AppDomain.CurrentDomain.BaseDirectory;
                }

                // Creates or updates the scheduled task for this appointment; false is logged with
                // the appointment as indented JSON and reported to the user.
                bool voteUpsertAppointment = await TaskSchedulerHelper.Instance.AddModifyAppointment(path, this.appointmentFlowData.AppointmentData);
                if (!voteUpsertAppointment)
                {
                    this._logger.LogError("Upsert appointment failed.\n{Appointment}", JsonConvert.SerializeObject(this.appointmentFlowData.AppointmentData, Formatting.Indented));

                    var dialog = new MessageDialog()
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
                    this._logger.LogInformation("Upsert appointment success.\n{Appointment}", JsonConvert.SerializeObject(this.appointmentFlowData.AppointmentData, Formatting.Indented));
                }
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Asks before leaving; only a confirmed answer sets DialogResult to false, which closes
        /// the window without saving, while cancel keeps the dialog open.
        /// </summary>
        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new MessageDialog()
            {
                Title = Resource.string_notice,
                Message = Resource.string_exit_modify_appointment_message,
                ButtonType = MessageBoxButton.OKCancel,
                PositiveText = Resource.string_confirm_text,
                NegativeText = Resource.string_cancel,
                Owner = this
            };
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                DialogResult = false;
            }
        }

        private void Image_Loading_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If the key is missing or is not a Storyboard, the loading image is shown without
            // animation.
            var sb = Resources["LoadingAnime"] as Storyboard;
            if (sb != null)
            {
                if ((bool)e.NewValue)
                {
                    sb.Begin();
                }
                else
                {
                    sb.Stop();
                }
            }
        }

        /// <summary>
        /// Marshalled through the Dispatcher so it can be called from any thread; the change is
        /// queued and not yet applied when this returns.
        /// </summary>
        public void ShowLoadingFilter(bool isLoading)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                if (isLoading)
                {
                    this.UserControl_Calibrating.Visibility = Visibility.Visible;
                    this.Image_Loading.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Image_Loading.Visibility = Visibility.Collapsed;
                    this.UserControl_Calibrating.Visibility = Visibility.Collapsed;
                }
            });
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var appointmentData = this.appointmentFlowData.AppointmentData;
            // Opens calibrator control for the monitor named by the copied model name and serial
            // number; the first page is shown only after this call completes.
            bool initFlag = await this.controlManager.InitialCalibrateControl(appointmentData.ModelName, appointmentData.SerialNumber, this._logger, 5000, false, false, "ModifyAppointmentDialog_Loaded");

            // Starts the edit flow on the calibrator page, handing it the shared flow data, the
            // control manager and the logger.
            _ = this.ContentFrame.Navigate(new ModifyAppointmentCalibratorPage(1, this.appointmentFlowData, this.controlManager, this._logger));
        }
    }
}
