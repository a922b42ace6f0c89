/*
 * Edits the start date, time, repeat policy and post-run action of an appointment stored in
 * AppointmentFlowData.AppointmentData, as one step of a wizard. The constructor hooks up the step
 * indicator and calls InitAppointmentDate, which copies the stored values into the controls and
 * fills in a default start time when there is none. While the user edits, the handlers keep a
 * one-time start from falling in the past or too close to now. NextButton_Click checks the input,
 * writes the controls back into AppointmentData and moves on to the reminder page with the same
 * flow data. BackButton_Click goes back in the navigation history, or sets the hosting window's
 * DialogResult to false.
 */
using DotNetMonitorInfoCLR;
using Microsoft.Extensions.Logging;
using ZenviVel.DataType;
using ZenviVel.Dialogs;
using static ZenviVel.Language.Resource;
using ZenviVel.Models;
using ZenviVel.ZenviVelApp.Models;
using ZenviVel.Utilities;
using PelneZaContracts.DataType;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace ZenviVel.ZenviVelApp.Pages {
    /// <summary>
    /// ModifyAppointmentSettingDatePage.xaml 的互動邏輯
    /// </summary>
    public partial class ModifyAppointmentSettingDatePage : Page {
        /// <summary>
        /// Passed unchanged to the next page's constructor, so every later step reads the values
        /// this page writes into its AppointmentData.
        /// </summary>
        private AppointmentFlowData appointmentFlowData;
        private ILogger logger;

        /// <summary>
        /// Each getter builds a new list on every read. The items are ints, and
        /// SingleRadioButton_Checked and NextButton_Click cast SelectedItem to int, so the item
        /// type must stay int.
        /// </summary>
        public static IList<int> HourList { get { return [0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23]; } }
        public static IList<int> MinuteList { get { return [0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 59]; } }
        /// <summary>
        /// Week intervals run from 1 to 52 and month intervals from 1 to 12, so an interval of zero
        /// cannot be selected.
        /// </summary>
        public static IList<int> WeekIntervalList { get { return [1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52]; } }
        public static IList<int> MonthIntervalList { get { return [1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12]; } }
        /// <summary>
        /// NextButton_Click casts DayOfWeekComboBox.SelectedValue to DayOfWeek, so that combo box's
        /// selected value has to be the DayOfWeek member of these models, not the display text.
        /// </summary>
        public static IList<DayOfWeekModel> DayOfWeekList {
            get {
                return [
                    new DayOfWeekModel { DisplayText = string_monday, DayOfWeek = DayOfWeek.Monday },
                    new DayOfWeekModel { DisplayText = string_tuesday, DayOfWeek = DayOfWeek.Tuesday },
                    new DayOfWeekModel { DisplayText = string_wednesday, DayOfWeek = DayOfWeek.Wednesday },
                    new DayOfWeekModel { DisplayText = string_thursday, DayOfWeek = DayOfWeek.Thursday },
                    new DayOfWeekModel { DisplayText = string_friday, DayOfWeek = DayOfWeek.Friday },
                    new DayOfWeekModel { DisplayText = string_saturday, DayOfWeek = DayOfWeek.Saturday },
                    new DayOfWeekModel { DisplayText = string_sunday, DayOfWeek = DayOfWeek.Sunday },
                ];
            }
        }

        /// <summary>
        /// InitAppointmentDate selects from this list by index Day - 1, so the entry at index n
        /// must stand for day n + 1.
        /// </summary>
        public static IList<MonthDateHelper.MonthDayModel> MonthDate { get { return MonthDateHelper.DateList; } }

        public ModifyAppointmentSettingDatePage(int currentStep, AppointmentFlowData appointmentFlowData, ILogger logger) {
            InitializeComponent();
            // The page is its own DataContext, so the XAML can bind to the static lists above.
            DataContext = this;
            this.appointmentFlowData = appointmentFlowData;
            this.logger = logger;
            StepIndicator.StepsSource = appointmentFlowData.AppointmentSteps;
            StepIndicator.CurrentStep = currentStep;
            // Runs last because it needs the controls from InitializeComponent and the stored flow
            // data.
            InitAppointmentDate();
        }

        private void StartDateDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e) {
            if (StartDateDatePicker.SelectedDate != null) {
                // Only a one-time appointment is kept from starting before today. Setting the date
                // raises this event again, but today passes the check, so it does not loop.
                if (SingleRadioButton.IsChecked == true && StartDateDatePicker.SelectedDate < DateTime.Today) {
                    StartDateDatePicker.SelectedDate = DateTime.Today;
                }
            }
        }
        private void StartDateDatePicker_PreviewKeyDown(object sender, KeyEventArgs e) {
            // Space or Enter opens or closes the calendar drop-down from the keyboard.
            if (e.Key == Key.Space || e.Key == Key.Enter) {
                StartDateDatePicker.IsDropDownOpen = !StartDateDatePicker.IsDropDownOpen;
            }
        }

        private void SingleRadioButton_Checked(object sender, RoutedEventArgs e) {
            if (StartDateDatePicker.SelectedDate != null) {
                if (StartDateDatePicker.SelectedDate < DateTime.Today) {
                    StartDateDatePicker.SelectedDate = DateTime.Today;
                }
                // The candidate time is built on the picked date, so it is moved only when that
                // date and time is less than two hours away.
                var currentSetting = StartDateDatePicker.SelectedDate.Value.Date
                    .AddHours((int)HourComboBox.SelectedItem)
                    .AddMinutes((int)MinuteComboBox.SelectedItem);
                // Example: at 14:30 with 15:00 selected, the time jumps to 16:30. Near midnight
                // the date moves to the next day together with the hour and minute.
                var earliestTime = DateTime.Now.AddHours(2);
                if (currentSetting.CompareTo(earliestTime) < 0) {
                    // Setting the date raises StartDateDatePicker_SelectedDateChanged again. That
                    // handler leaves it alone, because earliestTime is never before today.
                    StartDateDatePicker.SelectedDate = earliestTime.Date;
                    HourComboBox.SelectedItem = earliestTime.Hour;
                    MinuteComboBox.SelectedItem = earliestTime.Minute;
                }
            }
        }

        private void InitAppointmentDate() {
            if (appointmentFlowData.AppointmentData.StartDate == null) {
                // A missing start becomes ten minutes from now and is written back into
                // AppointmentData. Example: opened at 10:00, the start is 10:10. Pressing Next at
                // 10:00:30 compares it with 10:09:30 and passes, but after 10:01 it fails the
                // nine-minute check.
                appointmentFlowData.AppointmentData.StartDate = DateTimeOffset.Now.AddMinutes(10);
            }
            // LocalDateTime converts the stored offset to the machine's local time before it is
            // split into a date, an hour and a minute.
            StartDateDatePicker.SelectedDate = appointmentFlowData.AppointmentData.StartDate.Value.LocalDateTime.Date;
            HourComboBox.SelectedValue = appointmentFlowData.AppointmentData.StartDate.Value.LocalDateTime.Hour;
            MinuteComboBox.SelectedValue = appointmentFlowData.AppointmentData.StartDate.Value.LocalDateTime.Minute;
            WeekIntervalComboBox.SelectedValue = appointmentFlowData.AppointmentData.WeeklyRepeat.WeekInterval;
            DayOfWeekComboBox.SelectedValue = appointmentFlowData.AppointmentData.WeeklyRepeat.DayOfWeek;
            MonthIntervalComboBox.SelectedValue = appointmentFlowData.AppointmentData.MonthlyRepeat.MonthInterval;
            // A Day of 1 selects index 0. A Day of 0 gives -1, which leaves the combo box with
            // nothing selected.
            DayOfMonthComboBox.SelectedIndex = appointmentFlowData.AppointmentData.MonthlyRepeat.Day - 1;

            switch (appointmentFlowData.AppointmentData.Repeat) {
                case RepeatPolicy.Single:
                    // These controls are set after the date and time on purpose. If
                    // SingleRadioButton was unchecked, checking it raises
                    // SingleRadioButton_Checked, which can move the just-loaded date and time
                    // forward to two hours from now.
                    SingleRadioButton.IsChecked = true;
                    break;
                case RepeatPolicy.Week:
                    WeeklyRadioButton.IsChecked = true;
                    break;
                case RepeatPolicy.Month:
                    MonthlyRadioButton.IsChecked = true;
                    break;
                default:
                    // An unknown policy leaves every radio button as the XAML set it.
                    break;
            }

            switch (appointmentFlowData.AppointmentData.ActionAfterCalibration) {
                case ActionAfterCalibrationPolicy.NoAction:
                    NoActionRadioButton.IsChecked = true;
                    break;
                case ActionAfterCalibrationPolicy.ShutDown:
                    ShutDownRadioButton.IsChecked = true;
                    break;
                case ActionAfterCalibrationPolicy.Sleep:
                    SleepRadioButton.IsChecked = true;
                    break;
                default:
                    break;
            }
            PostoneCheckBox.IsChecked = appointmentFlowData.AppointmentData.PostoneToNextWorkingDay;
        }
        private void BackButton_Click(object sender, RoutedEventArgs e) {
            if (NavigationService.CanGoBack) {
                NavigationService.GoBack();
            } else {
                // Without back history, the page closes the flow by giving the hosting window a
                // false DialogResult.
                Window.GetWindow(this).DialogResult = false;
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e) {
            if (StartDateDatePicker.SelectedDate == null) {
                new MessageDialog() {
                    Title = string_error,
                    Message = string_start_date_empty,
                    ButtonType = MessageBoxButton.OK,
                    Owner = Window.GetWindow(this)
                }.ShowDialog();
                return;
            }
            // The picked date carries no time zone, so the DateTimeOffset constructor treats it as
            // local time and applies the local offset.
            appointmentFlowData.AppointmentData.StartDate = new DateTimeOffset(
                StartDateDatePicker.SelectedDate.Value
                .AddHours((int)HourComboBox.SelectedItem)
                .AddMinutes((int)MinuteComboBox.SelectedItem)
            );
            if (SingleRadioButton.IsChecked == true) {
                // Repeat and StartDate are written before the time check, so if the check fails
                // they keep the rejected values.
                appointmentFlowData.AppointmentData.Repeat = RepeatPolicy.Single;
                // A start of nine minutes or less from now is refused. Example: at 10:00, 10:09
                // fails and 10:10 passes.
                if (appointmentFlowData.AppointmentData.StartDate.Value.CompareTo(DateTimeOffset.Now.AddMinutes(9)) <= 0) {
                    new MessageDialog() {
                        Title = string_error,
                        Message = string_appointment_time_limit_message,
                        ButtonType = MessageBoxButton.OK,
                        Owner = Window.GetWindow(this)
                    }.ShowDialog();
                    return;
                }
            } else if (WeeklyRadioButton.IsChecked == true) {
                appointmentFlowData.AppointmentData.Repeat = RepeatPolicy.Week;
                appointmentFlowData.AppointmentData.WeeklyRepeat.WeekInterval = (int)WeekIntervalComboBox.SelectedItem;
                appointmentFlowData.AppointmentData.WeeklyRepeat.DayOfWeek = (DayOfWeek)DayOfWeekComboBox.SelectedValue;
            } else if (MonthlyRadioButton.IsChecked == true) {
                // When no day is selected, nothing in this branch is written and Repeat keeps its
                // previous value.
                if (DayOfMonthComboBox.SelectedItem is MonthDateHelper.MonthDayModel item) {
                    appointmentFlowData.AppointmentData.Repeat = RepeatPolicy.Month;
                    appointmentFlowData.AppointmentData.MonthlyRepeat.MonthInterval = (int)MonthIntervalComboBox.SelectedItem;
                    appointmentFlowData.AppointmentData.MonthlyRepeat.Day = item.Day;
                    appointmentFlowData.AppointmentData.PostoneToNextWorkingDay = PostoneCheckBox.IsChecked ?? false;
                    // Days 29 to 31 are missing from some months, so the user is asked to confirm.
                    // Only an explicit false result (Cancel) stops the step, and the monthly
                    // fields are already saved by then.
                    if (item.Day >= 29) {
                        var dialog = new MessageDialog() {
                            Title = string_notice,
                            Message = string.Format(string_month_repeat_days_alert, item.Day),
                            Owner = Window.GetWindow(this),
                            ButtonType = MessageBoxButton.OKCancel
                        };
                        dialog.ShowDialog();
                        if (dialog.DialogResult == false) {
                            return;
                        }
                    }
                }
            }
            // When none of the three buttons is checked, ActionAfterCalibration keeps its previous
            // value.
            if (NoActionRadioButton.IsChecked == true) {
                appointmentFlowData.AppointmentData.ActionAfterCalibration = ActionAfterCalibrationPolicy.NoAction;
            } else if (SleepRadioButton.IsChecked == true) {
                appointmentFlowData.AppointmentData.ActionAfterCalibration = ActionAfterCalibrationPolicy.Sleep;
            } else if (ShutDownRadioButton.IsChecked == true) {
                appointmentFlowData.AppointmentData.ActionAfterCalibration = ActionAfterCalibrationPolicy.ShutDown;
            }

            // After the user has gone back, the existing forward page is reused with its own
            // state. Otherwise a new reminder page is created one step further on.
            if (NavigationService.CanGoForward) {
                NavigationService.GoForward();
            } else {
                NavigationService.Navigate(new ModifyAppointmentReminderPage(StepIndicator.CurrentStep + 1, appointmentFlowData, logger));
            }
        }
    }
}
