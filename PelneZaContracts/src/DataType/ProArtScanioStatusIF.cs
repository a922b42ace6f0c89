using System;

namespace PelneZaContracts.DataType
{
    public enum AdditionalReminderMask
    {
        /// <summary>
        /// Flags combine by OR; for example 15 minutes plus 1 day gives 0x01 | 0x10 = 0x11.
        /// </summary>
        Reminder_15Min = 0x01,
        Reminder_30Min = 0x02,
        Reminder_1Hour = 0x04,
        Reminder_2Hour = 0x08,
        Reminder_1Day = 0x10,
        Reminder_2Day = 0x20,
    }

    // Duration (D) => 0, 1, 2, Month (M) => 0, 1, 2.
    // ReminderBitMask => 0x01 | 0x02 | 0x04 | 0x08 | 0x10 | 0x20.
    public class AppointmentScheduleData
    {
        /// <summary>
        /// The file path of the executable to run when the appointment trigger.
        /// </summary>
        public string ExePath { get; set; } = string.Empty;
        public string AppointmentID { get; set; } = string.Empty;
        // The first calibration day in order to calculate the next calibration day..
        // If your first calibration schedule is at 7:00 PM on 2025-05-02 (Friday) then your StartDate will be at 
        // 2025-05-02 19:00:00.0Z => 2 May 2025 19:00:00 UTC
        public DateTimeOffset StartDate { get; set; } = DateTimeOffset.MinValue;
        /// <summary>
        /// Holds an OR of AdditionalReminderMask bits in an int, where 0 means no extra reminders.
        /// </summary>
        public int AdditionalReminder { get; set; } = 0;
        // The repeat policy for the appointment.
        public RepeatPolicy RepeatPolicy { get; set; } = RepeatPolicy.Single;
        /// <summary>
        /// Defaults to false, so a new schedule stays off until enabled.
        /// </summary>
        public bool IsEnabled { get; set; } = false;
        /// <summary>
        /// Name kept as spelled; callers must use this exact member name.
        /// </summary>
        public bool PostoneToNextWorkingDay { get; set; } = false;
        /// <summary>
        /// Both repeat objects are always created, but only the one matching RepeatPolicy applies.
        /// </summary>
        public WeeklyRepeat WeeklyRepeat { get; set; } = new WeeklyRepeat();
        public MonthlyRepeat MonthlyRepeat { get; set; } = new MonthlyRepeat();
    }

    public enum RepeatPolicy
    {
        /// <summary>
        /// Single is the first value, so it is the default of an unset RepeatPolicy.
        /// </summary>
        Single, Week, Month
    }

    /// <summary>
    /// The interval is zero-based: the value n means every n + 1 weeks, so the default of 1 means
    /// every 2 weeks.
    /// </summary>
    public sealed class WeeklyRepeat
    {
        /// <summary>
        /// Which day of week to fire on.
        /// </summary>
        public DayOfWeek DayOfWeek { get; set; } = DayOfWeek.Monday;
        /// <summary>
        /// Repeat every X weeks. Eg. 4 weeks, the calibration will be once 4 weeks, it is for systematic color calibration for some devices.
        /// Start week day is the DayOfWeek in StartDate.
        /// The value 0 means repeat every week, 1 means repeat every 2 weeks, 2 means repeat every 3 weeks and so on.
        /// </summary>
        public int WeekInterval { get; set; } = 1;
    }

    /// <summary>
    /// The interval is zero-based: the value n means every n + 1 months, so the default of 1 means
    /// every 2 months.
    /// </summary>
    public sealed class MonthlyRepeat
    {
        /// <summary>
        /// Day of month to fire (e.g. 15). The start date is the DayOfWeek in StartDate.
        /// </summary>
        public int Day { get; set; } = 1;
        /// <summary>
        /// Repeat every X months. The start month is the Month in StartDate.
        /// The value 0 means repeat every month, 1 means repeat every 2 months, 2 means repeat every 3 months and so on.
        /// </summary>
        public int MonthInterval { get; set; } = 1;
    }
}
