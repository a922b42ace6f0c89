/*
 * Lets the user set when a scheduled calibration runs, how it repeats and what happens afterwards,
 * as one step of the appointment flow. The constructor fills the date picker, hour and minute
 * boxes, repeat choices and after-calibration choice from the shared AppointmentFlowData, and the
 * static lists supply the values those controls offer. While the single-run option is active, the
 * date handler and the radio handler pull the start back to today and to at least two hours ahead.
 * NextButton_Click checks the choices, writes them into AppointmentData and moves on to the
 * reminder step.
 */
using ZenviVel.Appointment;
using ZenviVel.CustomComponent;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.Models;
using ZenviVel.ZenviVelApp.Models;
using ZenviVel.Utilities;
using PelneZaContracts.DataType;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// AppointmentSettingDatePage.xaml 的互動邏輯
    /// </summary>
    public partial class AppointmentSettingDatePage : Page
    {
        /// <summary>
        /// Passed on to the reminder page, so choices written here reach the later steps of the
        /// flow.
        /// </summary>
        private AppointmentFlowData appointmentFlowData;
        /// <summary>
        /// Not written to on this page; it is only handed to the next page.
        /// </summary>
        private Microsoft.Extensions.Logging.ILogger logger;
        /// <summary>
        /// Hours 0 to 23 for the hour box; every read builds a new list.
        /// </summary>
        public static IList<int> HourList
        {
            get
            {
                return new List<int>
                {
                    0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
                    10, 11, 12, 13, 14, 15, 16, 17, 18, 19,
                    20, 21, 22, 23,
                };
            }
        }
        /// <summary>
        /// Minutes 0 to 59 in steps of one, so any minute of the hour can be picked; rebuilt on
        /// every read.
        /// </summary>
        public static IList<int> MinuteList
        {
            get
            {
                return new List<int>
                {
                        0, 1, 2, 3, 4, 5, 6, 7, 8, 9,
                        10, 11, 12, 13, 14, 15, 16, 17, 18, 19,
                        20, 21, 22, 23, 24, 25, 26, 27, 28, 29,
                        30, 31, 32, 33, 34, 35, 36, 37, 38, 39,
                        40, 41, 42, 43, 44, 45, 46, 47, 48, 49,
                        50, 51, 52, 53, 54, 55, 56, 57, 58, 59,
                };
            }
        }

        /// <summary>
        /// Weekly repeat intervals of 1 to 52 weeks.
        /// </summary>
        public static IList<int> WeekIntervalList
        {
            get
            {
                return new List<int>
                {
                    1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
                    11, 12, 13, 14, 15, 16, 17, 18, 19,20,
                    21, 22, 23, 24, 25, 26, 27, 28, 29, 30,
                    31, 32, 33, 34, 35, 36, 37, 38, 39, 40,
                    41, 42, 43, 44, 45, 46, 47, 48, 49, 50,
                    51, 52
                };
            }
        }

        /// <summary>
        /// Monthly repeat intervals of 1 to 12 months.
        /// </summary>
        public static IList<int> MonthIntervalList
        {
            get
            {
                return new List<int>
                {
                    1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
                    11, 12
                };
            }
        }

        /// <summary>
        /// Weekdays from Monday to Sunday, pairing localized text with the DayOfWeek value that
        /// NextButton_Click reads back through DayOfWeekComboBox.SelectedValue.
        /// </summary>
        public static IList<DayOfWeekModel> DayOfWeekList
        {
            get
            {
                return new List<DayOfWeekModel>
                {
                    new DayOfWeekModel(){DisplayText = Resource.string_monday, DayOfWeek = DayOfWeek.Monday },
                    new DayOfWeekModel(){DisplayText = Resource.string_tuesday, DayOfWeek = DayOfWeek.Tuesday },
                    new DayOfWeekModel(){DisplayText = Resource.string_wednesday, DayOfWeek = DayOfWeek.Wednesday},
                    new DayOfWeekModel(){DisplayText = Resource.string_thursday, DayOfWeek = DayOfWeek.Thursday },
                    new DayOfWeekModel(){DisplayText = Resource.string_friday, DayOfWeek = DayOfWeek.Friday },
                    new DayOfWeekModel(){DisplayText = Resource.string_saturday, DayOfWeek = DayOfWeek.Saturday },
                    new DayOfWeekModel(){DisplayText = Resource.string_sunday, DayOfWeek = DayOfWeek.Sunday },
                };
            }
        }

        /// <summary>
        /// Day-of-month entries; InitAppointmentDate selects them by position, taking index 0 as
        /// day 1.
        /// </summary>
        public static IList<Utilities.MonthDateHelper.MonthDayModel> MonthDate
        {
            get
            {
                return Utilities.MonthDateHelper.DateList;
            }
        }

        /// <summary>
        /// DataContext is the page itself so bindings can reach the static lists;
        /// InitAppointmentDate runs last because it needs both the controls from
        /// InitializeComponent and the stored flow data.
        /// </summary>
        public AppointmentSettingDatePage(int currentStep, AppointmentFlowData appointmentFlowData, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            this.DataContext = this;
            this.appointmentFlowData = appointmentFlowData;
            this.StepIndicator.StepsSource = appointmentFlowData.AppointmentSteps;
            this.StepIndicator.CurrentStep = currentStep;
            this.logger = logger;
            InitAppointmentDate();
        }
        /// <summary>
        /// Only in single-run mode is a date before today replaced with today; that assignment
        /// raises this handler again, which then stops because today is not in the past. The sender
        /// is ignored and StartDateDatePicker is read directly.
        /// </summary>
        private void StartDateDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            DatePicker? selectedDatePicker = StartDateDatePicker;
            if (selectedDatePicker?.SelectedDate != null)
            {
                if (SingleRadioButton.IsChecked ?? false)
                {
                    if (selectedDatePicker?.SelectedDate < DateTime.Today)
                        selectedDatePicker.SelectedDate = DateTime.Today;
                }
            }
        }

        /// <summary>
        /// Space or Enter toggles the calendar drop-down, so it can be opened and closed from the
        /// keyboard.
        /// </summary>
        private void StartDateDatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.Enter)
            {
                StartDateDatePicker.IsDropDownOpen = !StartDateDatePicker.IsDropDownOpen;
            }
        }

        /// <summary>
        /// Applies the single-run limits as soon as that mode is picked: first no past date, then a
        /// start at least two hours from now. Example: at 10:15 with today and 11:00 chosen, 11:00
        /// is earlier than 12:15, so hour and minute become 12 and 15. Seconds are not shown, so
        /// the result can be up to a minute short of two hours. Nothing changes while no date is
        /// picked.
        /// </summary>
        private void SingleRadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            DatePicker? selectedDatePicker = StartDateDatePicker;
            if (selectedDatePicker?.SelectedDate != null)
            {
                if (selectedDatePicker?.SelectedDate < DateTime.Today)
                    selectedDatePicker.SelectedDate = DateTime.Today;

                // Uses the picked date, so a later picked day at an early hour keeps its time.
                DateTime startTime = selectedDatePicker.SelectedDate.Value.Date.AddHours((int)HourComboBox.SelectedItem).AddMinutes((int)MinuteComboBox.SelectedItem);
                DateTime earliestTime = DateTime.Now.AddHours(2);
                if (startTime.CompareTo(earliestTime) < 0)
                {
                    // Two hours past 22:00 falls on the next day, so the date moves together
                    // with the hour and minute.
                    selectedDatePicker.SelectedDate = earliestTime.Date;
                    HourComboBox.SelectedItem = earliestTime.Hour;
                    MinuteComboBox.SelectedItem = earliestTime.Minute;
                }
            }
        }

        private void InitAppointmentDate()
        {
            // With no start date yet, ten minutes from now is written back into the shared data,
            // so later steps see it as well.
            if (!appointmentFlowData.AppointmentData.StartDate.HasValue)
            {
                appointmentFlowData.AppointmentData.StartDate = DateTimeOffset.Now.AddMinutes(10);
            }
            // Date, hour and minute come from the local time and are set before the repeat radio
            // buttons, because SingleRadioButton_Checked casts the hour and minute selections to
            // int.
            this.StartDateDatePicker.SelectedDate = ((DateTimeOffset)appointmentFlowData.AppointmentData.StartDate).LocalDateTime.Date;
            this.HourComboBox.SelectedValue = appointmentFlowData.AppointmentData.StartDate.Value.LocalDateTime.Hour;
            this.MinuteComboBox.SelectedValue = appointmentFlowData.AppointmentData.StartDate.Value.LocalDateTime.Minute;
            this.WeekIntervalComboBox.SelectedValue = appointmentFlowData.AppointmentData.WeeklyRepeat.WeekInterval;
            this.DayOfWeekComboBox.SelectedValue = appointmentFlowData.AppointmentData.WeeklyRepeat.DayOfWeek;
            this.MonthIntervalComboBox.SelectedValue = appointmentFlowData.AppointmentData.MonthlyRepeat.MonthInterval;
            // Selected by position: day 1 is index 0, day 31 is index 30.
            this.DayOfMonthComboBox.SelectedIndex = appointmentFlowData.AppointmentData.MonthlyRepeat.Day - 1;
            // Repeat or action values outside the listed cases leave all of their radio buttons
            // unchecked.
            switch (appointmentFlowData.AppointmentData.Repeat)
            {
                case RepeatPolicy.Single:
                    this.SingleRadioButton.IsChecked = true;
                    break;
                case RepeatPolicy.Week:
                    this.WeeklyRadioButton.IsChecked = true;
                    break;
                case RepeatPolicy.Month:
                    this.MonthlyRadioButton.IsChecked = true;
                    break;
            }
            switch (appointmentFlowData.AppointmentData.ActionAfterCalibration)
            {
                case DataType.ActionAfterCalibrationPolicy.NoAction:
                    this.NoActionRadioButton.IsChecked = true;
                    break;
                case DataType.ActionAfterCalibrationPolicy.ShutDown:
                    this.ShutDownRadioButton.IsChecked = true;
                    break;
                case DataType.ActionAfterCalibrationPolicy.Sleep:
                    this.SleepRadioButton.IsChecked = true;
                    break;
            }
            this.PostoneCheckBox.IsChecked = appointmentFlowData.AppointmentData.PostoneToNextWorkingDay;
        }

        /// <summary>
        /// Goes straight to the calibration target page through the main window rather than back
        /// through the navigation journal.
        /// </summary>
        private void BackButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var mainWindow = Window.GetWindow(this) as ZenviVelMainWindow;
            mainWindow.GoToCalibrationTargetPage();
        }

        /// <summary>
        /// Checks the inputs, saves them into AppointmentData and goes to the next step. Every
        /// early return stops the move, but values written before that return stay in
        /// AppointmentData.
        /// </summary>
        private void NextButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (StartDateDatePicker.SelectedDate == null)
            {
                var dialog = new MessageDialog(false)
                {
                    Title = Resource.string_error,
                    Message = Resource.string_start_date_empty,
                    ButtonType = System.Windows.MessageBoxButton.OK,
                    Owner = Window.GetWindow(this),
                };
                dialog.ShowDialog();
                return;
            }
            // Picked date plus chosen hour and minute; the implicit conversion to DateTimeOffset
            // applies the local time zone offset unless the DateTime's Kind is Utc. It is stored
            // before the checks below.
            appointmentFlowData.AppointmentData.StartDate = StartDateDatePicker.SelectedDate.Value.
                AddHours((int)HourComboBox.SelectedItem).
                AddMinutes((int)MinuteComboBox.SelectedItem);

            if (SingleRadioButton.IsChecked ?? false)
            {
                appointmentFlowData.AppointmentData.Repeat = RepeatPolicy.Single;
                // Single runs need a start more than nine minutes ahead: at 14:00, 14:09 is
                // rejected and 14:10 accepted.
                if (appointmentFlowData.AppointmentData.StartDate <= DateTimeOffset.Now.AddMinutes(9))
                {
                    var dialog = new MessageDialog(false)
                    {
                        Title = Resource.string_error,
                        Message = Resource.string_appointment_time_limit_message,
                        ButtonType = System.Windows.MessageBoxButton.OK,
                        Owner = Window.GetWindow(this),
                    };
                    dialog.ShowDialog();
                    return;
                }
            }
            else if (WeeklyRadioButton.IsChecked ?? false)
            {
                appointmentFlowData.AppointmentData.Repeat = RepeatPolicy.Week;
                appointmentFlowData.AppointmentData.WeeklyRepeat.WeekInterval = (int)WeekIntervalComboBox.SelectedItem;
                appointmentFlowData.AppointmentData.WeeklyRepeat.DayOfWeek = (DayOfWeek)DayOfWeekComboBox.SelectedValue;
            }
            else if (MonthlyRadioButton.IsChecked ?? false)
            {
                // Without a day item selected, Repeat and the monthly values stay as they were.
                // The postponement to the next working day is saved only in this branch.
                if (DayOfMonthComboBox.SelectedItem is Utilities.MonthDateHelper.MonthDayModel model)
                {
                    appointmentFlowData.AppointmentData.Repeat = RepeatPolicy.Month;
                    appointmentFlowData.AppointmentData.MonthlyRepeat.MonthInterval = (int)MonthIntervalComboBox.SelectedItem;
                    appointmentFlowData.AppointmentData.MonthlyRepeat.Day = model.Day;
                    appointmentFlowData.AppointmentData.PostoneToNextWorkingDay = PostoneCheckBox.IsChecked ?? false;
                    // Days 29 to 31 get a notice with OK and Cancel; only a DialogResult of false
                    // stops the step, a null result lets it go on, and the monthly values stay
                    // saved either way.
                    if (model.Day >= 29)
                    {
                        var dialog = new MessageDialog(false)
                        {
                            Title = Resource.string_notice,
                            Message = string.Format(Resource.string_month_repeat_days_alert, model.Day),
                            Owner = Window.GetWindow(this),
                            ButtonType = System.Windows.MessageBoxButton.OKCancel,
                        };
                        dialog.ShowDialog();
                        if (dialog.DialogResult == false)
                            return;
                    }
                }
            }

            // If none of the three is checked, the stored action stays unchanged.
            if (NoActionRadioButton.IsChecked ?? false)
            {
                appointmentFlowData.AppointmentData.ActionAfterCalibration = DataType.ActionAfterCalibrationPolicy.NoAction;
            }
            else if (SleepRadioButton.IsChecked ?? false)
            {
                appointmentFlowData.AppointmentData.ActionAfterCalibration = DataType.ActionAfterCalibrationPolicy.Sleep;
            }
            else if (ShutDownRadioButton.IsChecked ?? false)
            {
                appointmentFlowData.AppointmentData.ActionAfterCalibration = DataType.ActionAfterCalibrationPolicy.ShutDown;
            }

            // After the user has come back from the reminder page, the existing forward journal
            // entry is used; otherwise a new reminder page opens one step further.
            if (NavigationService.CanGoForward)
                NavigationService.GoForward();
            else
                NavigationService.Navigate(new AppointmentReminderPage(StepIndicator.CurrentStep + 1, appointmentFlowData, logger));
        }
    }
}
