/*
 * Manages appointment scheduling through one lazily created shared instance. Adding, changing and
 * removing appointments is passed to PelneZaHelper. GetLastExecutedDate and the reminder methods
 * work with Windows Task Scheduler tasks whose path is a fixed folder plus the appointment ID.
 * UpdateReminder finds or registers a reminder task that runs the executable with "/r ID", then
 * rebuilds its triggers: one-time triggers via AddSingleReminder, or weekly triggers via
 * AddWeeklyReminder, which shifts weekdays with IsReminderCrossDate and GetDaysOfWeek. It then
 * saves the task with RegisterChanges.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32.TaskScheduler;
using ZenviVel.Appointment;
using ZenviVel.PelneZa;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using DateType = PelneZaContracts.DataType;

namespace ZenviVel.Utilities;

using PelneZaHelper = ZenviVel.PelneZa.PelneZaHelper;

public class TaskSchedulerHelper
{
    /// <summary>
    /// Lazy creates the object once, thread-safely, and the private constructor leaves Instance as
    /// the only way to get it.
    /// </summary>
    private static readonly Lazy<TaskSchedulerHelper> lazy = new Lazy<TaskSchedulerHelper>(() => new TaskSchedulerHelper());

    public static TaskSchedulerHelper Instance { get { return lazy.Value; } }

    public ILogger Logger { get; set; }

    /// <summary>
    /// An appointment's task path is this folder followed by its ID, so ID 42 ends in
    /// "Appointment\42".
    /// </summary>
    private readonly string AppointmentPath = @$"BRIVERIA\BriveriaZenviVel\Appointment\";

    private readonly string ReminderPath = @$"BRIVERIA\BriveriaZenviVel\Reminder\";

    /// <summary>
    /// Maps each System.DayOfWeek value to the Task Scheduler flag for the same day.
    /// </summary>
    private readonly Dictionary<DayOfWeek, DaysOfTheWeek> DayOfWeekDictionary = new Dictionary<DayOfWeek, DaysOfTheWeek>
    { { DayOfWeek.Monday, DaysOfTheWeek.Monday }, { DayOfWeek.Tuesday, DaysOfTheWeek.Tuesday }, { DayOfWeek.Wednesday, DaysOfTheWeek.Wednesday }, { DayOfWeek.Thursday, DaysOfTheWeek.Thursday }, { DayOfWeek.Friday, DaysOfTheWeek.Friday }, { DayOfWeek.Saturday, DaysOfTheWeek.Saturday }, { DayOfWeek.Sunday, DaysOfTheWeek.Sunday } };

    private TaskSchedulerHelper()
    {
        // Opens a TaskService and disposes it at once. No connection is kept; the other methods
        // use their own TaskService or TaskService.Instance.
        using (TaskService ts = new TaskService())
        {
        }
    }

    public DateTimeOffset GetLastExecutedDate(AppointmentData appointment)
    {
        // A missing task and any exception both return the current time, so either case looks like
        // a run just now.
        try
        {
            string appointmentID = AppointmentPath + appointment.ID;
            Microsoft.Win32.TaskScheduler.Task t = TaskService.Instance.GetTask(appointmentID);
            if (t != null)
            {
                // The offset follows the DateTime Kind: a local or unspecified time gets the
                // machine's local offset for that date.
                DateTimeOffset dateTimeOffset = new DateTimeOffset(t.LastRunTime);
                return dateTimeOffset;
            }
            return DateTimeOffset.Now;
        }
        catch (Exception ex)
        {
            return DateTimeOffset.Now;
        }
    }

    public async Task<bool> AddModifyAppointment(string exeFilePath, AppointmentData appointment, DateTimeOffset triggerDate)
    {
        return await PelneZaHelper.Instance.UpsertAppointment(exeFilePath, triggerDate, appointment);
    }

    public async Task<bool> AddModifyAppointment(string exeFilePath, AppointmentData appointment)
    {
        // Same as the overload above, with the trigger date set to now.
        return await PelneZaHelper.Instance.UpsertAppointment(exeFilePath, DateTimeOffset.Now, appointment);
    }

    public async Task<bool> RemoveAppointment(AppointmentData appointment)
    {
        return await PelneZaHelper.Instance.RemoveAppointment(appointment.ID);
    }

    public async Task<bool> RemoveCloudAppointment(string id)
    {
        // Takes a bare ID, for appointments known only by their ID.
        return await PelneZaHelper.Instance.RemoveAppointment(id);
    }

    private void UpdateReminder(string exeFilePath, AppointmentData appointment)
    {
        using (TaskService ts = new TaskService())
        {
            // Next occurrence in local time. Only the single-repeat branch uses it, as the base
            // that reminder offsets are subtracted from.
            DateTime triggerDate = appointment.GetNextDate().LocalDateTime;
            //Can rename executable file name
            string? exeFileName = Path.GetFileName(Environment.ProcessPath);
            if (exeFileName == null)
            {
                return;
            }
            // Quoted so a folder containing spaces stays one command path. For example, folder
            // C:\App and app.exe give "C:\App\app.exe" with the quotes.
            string exeFullPath = "\"" + Path.Combine(exeFilePath, exeFileName) + "\"";

            string appointmentID = ReminderPath + appointment.ID;

            Microsoft.Win32.TaskScheduler.Task t = ts.GetTask(appointmentID);
            // An existing task keeps its action and settings; only its triggers are rebuilt.
            if (t != null)
            {
                t.Definition.Triggers.Clear();
            }
            else
            {
                TaskDefinition td = ts.NewTask();

                td.RegistrationInfo.Date = DateTime.Now;
                td.RegistrationInfo.Author = "BRIVERIA";
                td.RegistrationInfo.Description = "BRIVERIA ProArt Calibration Reminder";
                // The new task runs in the logged-on user's session at the highest run level. It
                // may wake the machine and is neither blocked nor stopped on battery power.
                td.Principal.LogonType = TaskLogonType.InteractiveToken;
                td.Actions.Add(new ExecAction(exeFullPath, $"/r {appointment.ID}", exeFilePath));
                td.Principal.RunLevel = TaskRunLevel.Highest;
                td.Settings.WakeToRun = true;
                td.Settings.StopIfGoingOnBatteries = false;
                td.Settings.DisallowStartIfOnBatteries = false;

                ts.RootFolder.RegisterTaskDefinition(
                    appointmentID, td);

                // Re-read so t refers to the registered task, whose Definition the trigger code
                // edits.
                t = ts.GetTask(appointmentID);
            }

            // With no start date the method returns before RegisterChanges, so nothing is saved in
            // either branch.
            if (!appointment.StartDate.HasValue) return;
            switch (appointment.Repeat)
            {
                case DateType.RepeatPolicy.Single:
                    AddSingleReminder(appointment, triggerDate, t.Definition.Triggers);
                    break;

                case DateType.RepeatPolicy.Week:
                    AddWeeklyReminder(appointment, t.Definition.Triggers);
                    break;

                // Other repeat policies add no triggers. The task is still saved, and an existing
                // task is left with none after the Clear above.
                default:
                    break;
            }

            // Writes the edited trigger list back to the scheduler. Changes to t.Definition take
            // no effect without this call.
            t.RegisterChanges();
        }
    }

    private void AddSingleReminder(AppointmentData appointment, DateTime triggerDate, TriggerCollection triggers)
    {
        // Each flag adds its own one-time trigger before triggerDate. For example, triggerDate
        // 10:00 with the fifteen-minute and one-day flags gives 09:45 that day and 10:00 the day
        // before.
        triggers.Clear();
        if (appointment.IsReminderFifteenMinute)
        {
            triggers.Add(new TimeTrigger(triggerDate.AddMinutes(-15)));
        }
        if (appointment.IsReminderThirtyMinute)
        {
            triggers.Add(new TimeTrigger(triggerDate.AddMinutes(-30)));
        }
        if (appointment.IsReminderOneHour)
        {
            triggers.Add(new TimeTrigger(triggerDate.AddHours(-1)));
        }
        if (appointment.IsReminderTwoHour)
        {
            triggers.Add(new TimeTrigger(triggerDate.AddHours(-2)));
        }
        if (appointment.IsReminderOneDay)
        {
            triggers.Add(new TimeTrigger(triggerDate.AddDays(-1)));
        }
        if (appointment.IsReminderTwoDay)
        {
            triggers.Add(new TimeTrigger(triggerDate.AddDays(-2)));
        }
    }

    private void AddWeeklyReminder(AppointmentData appointment, TriggerCollection triggers)
    {
        // dateOffset ends as -1, 0 or +1 and is added to the weekday of every weekly trigger
        // below.
        int dateOffset = 0;
        if (!appointment.StartDate.HasValue) return; 
        DateTimeOffset scheduleStartDateTimeOffset = appointment.StartDate.Value.ToLocalTime();
        // The weekdays differ only when converting StartDate to local time crosses midnight; the
        // offset comparison then picks the sign.
        if (scheduleStartDateTimeOffset.DayOfWeek != appointment.StartDate.Value.DayOfWeek)
        {
            if (scheduleStartDateTimeOffset.Offset > appointment.StartDate.Value.Offset) // If Scheduled StartDateTimeOffset is 8am on Monday(UTC -10) and Local time is Tuesday(UTC+10) => scheduleStartDateTimeOffset will show Tue 2am
            {
                dateOffset = -1;
            }
            else //If Scheduled StartDateTimeOffset is 11pm on Monday(UTC -10) and local time is Sunday(0UTC) the scheduleStartDateTimeOffset will display Tue 9am
            {
                dateOffset = 1;
            }
        }
        // Each enabled flag adds one weekly trigger on a single weekday, repeating every
        // WeekInterval weeks. The DaysOfWeek initializer replaces the Sunday given to the
        // constructor.
        triggers.Clear();
        if (appointment.IsReminderFifteenMinute)
        {
            // If subtracting the reminder crosses midnight, the trigger moves to the previous
            // weekday. For example, a 00:10 start with a fifteen-minute reminder gives 23:55 the
            // day before.
            if (IsReminderCrossDate(appointment.StartDate.Value.LocalDateTime, 0, 15))
            {
                int prevDayOfWeekValue = ((int)appointment.WeeklyRepeat.DayOfWeek - 1 + dateOffset);
                // Sunday is 0, so Sunday minus one gives -1, which wraps to 6 (Saturday). Saturday
                // plus one gives 7, which is not wrapped here, but GetDaysOfWeek maps it to
                // Sunday.
                if (prevDayOfWeekValue < 0) prevDayOfWeekValue += 7;
                DaysOfTheWeek prevDayOfTheWeek = GetDaysOfWeek((DayOfWeek)(prevDayOfWeekValue));
                triggers.Add(new WeeklyTrigger(DaysOfTheWeek.Sunday, 1) { StartBoundary = appointment.StartDate.Value.LocalDateTime.AddMinutes(-15), DaysOfWeek = prevDayOfTheWeek, WeeksInterval = (short)appointment.WeeklyRepeat.WeekInterval, Enabled = appointment.IsEnabled });
            }
            else
            {
                // Same weekday as WeeklyRepeat, shifted only by dateOffset.
                int dayOfWeekValue = (int)appointment.WeeklyRepeat.DayOfWeek + dateOffset;
                if (dayOfWeekValue < 0) dayOfWeekValue += 7;
                DaysOfTheWeek dayOfWeek = GetDaysOfWeek((DayOfWeek)(dayOfWeekValue));
                triggers.Add(new WeeklyTrigger(DaysOfTheWeek.Sunday, 1) { StartBoundary = appointment.StartDate.Value.LocalDateTime.AddMinutes(-15), DaysOfWeek = dayOfWeek, WeeksInterval = (short)appointment.WeeklyRepeat.WeekInterval, Enabled = appointment.IsEnabled });
            }
        }
        if (appointment.IsReminderThirtyMinute)
        {
            if (IsReminderCrossDate(appointment.StartDate.Value.LocalDateTime, 0, 30))
            {
                int prevDayOfWeekValue = ((int)appointment.WeeklyRepeat.DayOfWeek - 1 + dateOffset);
                if (prevDayOfWeekValue < 0) prevDayOfWeekValue += 7;
                DaysOfTheWeek prevDayOfTheWeek = GetDaysOfWeek((DayOfWeek)(prevDayOfWeekValue));
                triggers.Add(new WeeklyTrigger(DaysOfTheWeek.Sunday, 1) { StartBoundary = appointment.StartDate.Value.LocalDateTime.AddMinutes(-30), DaysOfWeek = prevDayOfTheWeek, WeeksInterval = (short)appointment.WeeklyRepeat.WeekInterval, Enabled = appointment.IsEnabled });
            }
            else
            {
                int dayOfWeekValue = (int)appointment.WeeklyRepeat.DayOfWeek + dateOffset;
                if (dayOfWeekValue < 0) dayOfWeekValue += 7;
                DaysOfTheWeek dayOfWeek = GetDaysOfWeek((DayOfWeek)(dayOfWeekValue));
                triggers.Add(new WeeklyTrigger(DaysOfTheWeek.Sunday, 1) { StartBoundary = appointment.StartDate.Value.LocalDateTime.AddMinutes(-30), DaysOfWeek = dayOfWeek, WeeksInterval = (short)appointment.WeeklyRepeat.WeekInterval, Enabled = appointment.IsEnabled });
            }
        }
        if (appointment.IsReminderOneHour)
        {
            if (IsReminderCrossDate(appointment.StartDate.Value.LocalDateTime, 1, 0))
            {
                int prevDayOfWeekValue = ((int)appointment.WeeklyRepeat.DayOfWeek - 1 + dateOffset);
                if (prevDayOfWeekValue < 0) prevDayOfWeekValue += 7;
                DaysOfTheWeek prevDayOfTheWeek = GetDaysOfWeek((DayOfWeek)(prevDayOfWeekValue));
                triggers.Add(new WeeklyTrigger(DaysOfTheWeek.Sunday, 1) { StartBoundary = appointment.StartDate.Value.LocalDateTime.AddHours(-1), DaysOfWeek = prevDayOfTheWeek, WeeksInterval = (short)appointment.WeeklyRepeat.WeekInterval, Enabled = appointment.IsEnabled });
            }
            else
            {
                int dayOfWeekValue = (int)appointment.WeeklyRepeat.DayOfWeek + dateOffset;
                if (dayOfWeekValue < 0) dayOfWeekValue += 7;
                DaysOfTheWeek dayOfWeek = GetDaysOfWeek((DayOfWeek)(dayOfWeekValue));
                triggers.Add(new WeeklyTrigger(DaysOfTheWeek.Sunday, 1) { StartBoundary = appointment.StartDate.Value.LocalDateTime.AddHours(-1), DaysOfWeek = dayOfWeek, WeeksInterval = (short)appointment.WeeklyRepeat.WeekInterval, Enabled = appointment.IsEnabled });
            }
        }
        if (appointment.IsReminderTwoHour)
        {
            if (IsReminderCrossDate(appointment.StartDate.Value.LocalDateTime, 2, 0))
            {
                int prevDayOfWeekValue = ((int)appointment.WeeklyRepeat.DayOfWeek - 1 + dateOffset);
                if (prevDayOfWeekValue < 0) prevDayOfWeekValue += 7;
                DaysOfTheWeek prevDayOfTheWeek = GetDaysOfWeek((DayOfWeek)(prevDayOfWeekValue));
                triggers.Add(new WeeklyTrigger(DaysOfTheWeek.Sunday, 1) { StartBoundary = appointment.StartDate.Value.LocalDateTime.AddHours(-2), DaysOfWeek = prevDayOfTheWeek, WeeksInterval = (short)appointment.WeeklyRepeat.WeekInterval, Enabled = appointment.IsEnabled });
            }
            else
            {
                int dayOfWeekValue = (int)appointment.WeeklyRepeat.DayOfWeek + dateOffset;
                if (dayOfWeekValue < 0) dayOfWeekValue += 7;
                DaysOfTheWeek dayOfWeek = GetDaysOfWeek((DayOfWeek)(dayOfWeekValue));
                triggers.Add(new WeeklyTrigger(DaysOfTheWeek.Sunday, 1) { StartBoundary = appointment.StartDate.Value.LocalDateTime.AddHours(-2), DaysOfWeek = dayOfWeek, WeeksInterval = (short)appointment.WeeklyRepeat.WeekInterval, Enabled = appointment.IsEnabled });
            }
        }
        if (appointment.IsReminderOneDay)
        {
            // The one-day reminder keeps the start time and only moves the weekday back one. For
            // example, a Wednesday 10:00 start gives Tuesday 10:00.
            int prevDayOfWeekValue = ((int)appointment.WeeklyRepeat.DayOfWeek - 1 + dateOffset);
            if (prevDayOfWeekValue < 0) prevDayOfWeekValue += 7;
            DaysOfTheWeek prevDayOfTheWeek = GetDaysOfWeek((DayOfWeek)(prevDayOfWeekValue));
            triggers.Add(new WeeklyTrigger(DaysOfTheWeek.Sunday, 1) { StartBoundary = appointment.StartDate.Value.LocalDateTime, DaysOfWeek = prevDayOfTheWeek, WeeksInterval = (short)appointment.WeeklyRepeat.WeekInterval, Enabled = appointment.IsEnabled });
        }
        if (appointment.IsReminderTwoDay)
        {
            // Monday minus two gives -1, which wraps to 6 (Saturday).
            int prevDayOfWeekValue = ((int)appointment.WeeklyRepeat.DayOfWeek - 2 + dateOffset);
            if (prevDayOfWeekValue < 0) prevDayOfWeekValue += 7;
            DaysOfTheWeek prevDayOfTheWeek = GetDaysOfWeek((DayOfWeek)(prevDayOfWeekValue));
            triggers.Add(new WeeklyTrigger(DaysOfTheWeek.Sunday, 1) { StartBoundary = appointment.StartDate.Value.LocalDateTime, DaysOfWeek = prevDayOfTheWeek, WeeksInterval = (short)appointment.WeeklyRepeat.WeekInterval, Enabled = appointment.IsEnabled });
        }
    }
    /// <summary>
    /// Tells whether the start time minus the reminder falls before midnight, borrowing an hour
    /// when the minutes go negative. For example, 00:10 minus 15 minutes gives hour -1 (true),
    /// 01:30 minus 2 hours gives -1 (true), and 10:00 minus 1 hour gives 9 (false).
    /// </summary>
    private bool IsReminderCrossDate(DateTime date, int reminderHour, int reminderMinute)
    {
        int hour = date.Hour;
        int minute = date.Minute;
        int sum = minute - reminderMinute;
        if (sum < 0)
        {
            hour -= 1;
        }
        int newHour = hour - reminderHour;
        if (newHour < 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Any value outside Monday to Saturday, including the unwrapped 7 from the weekly code,
    /// becomes Sunday.
    /// </summary>
    private DaysOfTheWeek GetDaysOfWeek(DayOfWeek dayOfWeek)
    {
        switch (dayOfWeek)
        {
            case DayOfWeek.Monday:
                return DaysOfTheWeek.Monday;
            case DayOfWeek.Tuesday:
                return DaysOfTheWeek.Tuesday;
            case DayOfWeek.Wednesday:
                return DaysOfTheWeek.Wednesday;
            case DayOfWeek.Thursday:
                return DaysOfTheWeek.Thursday;
            case DayOfWeek.Friday:
                return DaysOfTheWeek.Friday;
            case DayOfWeek.Saturday:
                return DaysOfTheWeek.Saturday;
            case DayOfWeek.Sunday:
            default:
                return DaysOfTheWeek.Sunday;
        }
    }
}
