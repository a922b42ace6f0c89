/*
 * Keeps Windows Task Scheduler tasks in step with appointment schedules. Each appointment gets two
 * tasks: one starts the product's UI executable with "/s /a <id>" ten minutes before each
 * occurrence, and the other starts it with "/s /r <id>" at the chosen reminder offsets.
 * UpsertAppointment creates either task when it is missing, asks GetNextAppointmentDate for the
 * next occurrence, then replaces all triggers on both tasks and saves them. RemoveAppointment
 * deletes both tasks. A task path is a per-product folder prefix plus the appointment ID, so
 * upsert and remove must receive the same ID and product to reach the same tasks.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using PelneZaContracts.DataType;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Task = Microsoft.Win32.TaskScheduler.Task;

namespace PelneZa.Appointment
{
    /// <summary>
    /// Holds no state beyond the readonly path prefixes and lookup tables, and all of its members
    /// are static.
    /// </summary>
    public static class AppointmentServiceHelper
    {
        #region Private Fields

        /// <summary>
        /// These folder prefixes sit under the scheduler's root folder. An appointment's task and
        /// its reminder task live in separate folders, so both can be named after the same
        /// appointment ID.
        /// </summary>
        private static readonly string ProArtAppointmentPath = @"BRIVERIA\BriveriaZenviVel\Appointment\";
        private static readonly string ProArtReminderPath = @"BRIVERIA\BriveriaZenviVel\Reminder\";
        private static readonly string MedicalAppointmentPath = @"BRIVERIA\BriveriaCalibration\Appointment\";
        private static readonly string MedicalReminderPath = @"BRIVERIA\BriveriaCalibration\Reminder\";

        /// <summary>
        /// Translates .NET DayOfWeek to the scheduler's DaysOfTheWeek flag for weekly triggers. All
        /// seven days are listed, so the indexer lookups below always find a key.
        /// </summary>
        private static readonly Dictionary<DayOfWeek, DaysOfTheWeek> DayOfWeekDictionary = new()
        {
            { DayOfWeek.Monday, DaysOfTheWeek.Monday },
            { DayOfWeek.Tuesday, DaysOfTheWeek.Tuesday },
            { DayOfWeek.Wednesday, DaysOfTheWeek.Wednesday },
            { DayOfWeek.Thursday, DaysOfTheWeek.Thursday },
            { DayOfWeek.Friday, DaysOfTheWeek.Friday },
            { DayOfWeek.Saturday, DaysOfTheWeek.Saturday },
            { DayOfWeek.Sunday, DaysOfTheWeek.Sunday }
        };

        /// <summary>
        /// The offsets are negative because they are added to the occurrence time: Reminder_1Hour
        /// on a 14:00 appointment gives a reminder trigger at 13:00.
        /// </summary>
        private static readonly Dictionary<AdditionalReminderMask, TimeSpan> ReminderTimespanDict = new()
        {
            { AdditionalReminderMask.Reminder_15Min, TimeSpan.FromMinutes(-15) },
            { AdditionalReminderMask.Reminder_30Min, TimeSpan.FromMinutes(-30) },
            { AdditionalReminderMask.Reminder_1Hour, TimeSpan.FromHours(-1) },
            { AdditionalReminderMask.Reminder_2Hour, TimeSpan.FromHours(-2) },
            { AdditionalReminderMask.Reminder_1Day, TimeSpan.FromDays(-1) },
            { AdditionalReminderMask.Reminder_2Day, TimeSpan.FromDays(-2) },
        };

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Format "B" gives a hyphenated GUID wrapped in braces, and InvariantCulture keeps the
        /// text independent of the current culture.
        /// </summary>
        public static string GetNewID()
        {
            return $"{Guid.NewGuid().ToString("B", CultureInfo.InvariantCulture)}";
        }

        /// <summary>
        /// Returns true after both tasks are saved, or when there is no further occurrence; any
        /// exception inside the try makes it return false. lastTriggerDate is the lower bound
        /// handed to GetNextAppointmentDate.
        /// </summary>
        public static bool UpsertAppointment(AppointmentScheduleData appointmentData, DateTimeOffset lastTriggerDate, ProductLine product, ILogger logger)
        {
            try
            {
                logger.LogInformation("UpsertAppointment for {ProductLine}", product);
                // Writes the whole appointment as indented JSON to the log.
                logger.LogInformation(JsonConvert.SerializeObject(appointmentData, Newtonsoft.Json.Formatting.Indented));

                string achdulePath = string.Empty;
                string reminderPath = string.Empty;
                string description = string.Empty;

                // A product other than ProArt or Medical keeps the empty prefixes and description,
                // so the task paths become the bare appointment ID.
                switch (product)
                {
                    case ProductLine.ProArt:
                        achdulePath = ProArtAppointmentPath;
                        reminderPath = ProArtReminderPath;
                        description = "BRIVERIA ProArt Calibration Appointment";
                        break;
                    case ProductLine.Medical:
                        achdulePath = MedicalAppointmentPath;
                        reminderPath = MedicalReminderPath;
                        description = "BRIVERIA Calibration Tool Appointment";
                        break;
                }

                var scheduleTaskPath = achdulePath + appointmentData.AppointmentID;
                var reminderTaskPath = reminderPath + appointmentData.AppointmentID;
                // ExePath is both the folder holding the product's executable and the working
                // directory of each task action.
                string uiExePath = Path.Combine(appointmentData.ExePath, AppInfoHelper.GetAppName(product));

                // An existing task is reused as it is, so only its triggers are rewritten below.
                // Its action, principal and settings keep the values they got when it was created.
                var scheduleTask = TaskService.Instance.GetTask(scheduleTaskPath);
                // When no active user is returned, the principal's UserId is left unset.
                string LoginUser = ProcessExtensions.GetActiveUser();

                if (scheduleTask == null)
                {
                    // Create Schedule Task
                    TaskDefinition td = TaskService.Instance.NewTask();
                    td.RegistrationInfo.Author = "BRIVERIA";
                    td.RegistrationInfo.Date = DateTime.Now;
                    td.RegistrationInfo.Description = description;

                    // InteractiveToken runs the task in the logged-on user's session, and Highest
                    // runs it elevated.
                    td.Principal.LogonType = TaskLogonType.InteractiveToken;
                    td.Principal.RunLevel = TaskRunLevel.Highest;

                    if (!string.IsNullOrEmpty(LoginUser))
                    {
                        td.Principal.UserId = LoginUser;
                    }

                    // These settings let the task start from sleep and on battery power, and stop
                    // it from ending when the machine switches to battery.
                    td.Settings.WakeToRun = true;
                    td.Settings.StopIfGoingOnBatteries = false;
                    td.Settings.DisallowStartIfOnBatteries = false;

                    td.Actions.Add(new ExecAction(uiExePath, $"/s /a {appointmentData.AppointmentID}", appointmentData.ExePath));

                    // The task is read back after registration so the code below works on the
                    // registered Task object rather than the definition.
                    TaskService.Instance.RootFolder.RegisterTaskDefinition(scheduleTaskPath, td);
                    scheduleTask = TaskService.Instance.GetTask(scheduleTaskPath);
                }

                // Create Schedule Task Trigger
                scheduleTask.Definition.Triggers.Clear();

                // A null result means there is no future occurrence. The tasks stay registered,
                // but their triggers are cleared and saved, so neither fires again.
                DateTimeOffset? nextDate = GetNextAppointmentDate(appointmentData, lastTriggerDate);
                if (!nextDate.HasValue)
                {
                    // no more event
                    scheduleTask.RegisterChanges();
                    // The reminder task may not exist yet at this point, in which case there is
                    // nothing to clear.
                    var staleReminderTask = TaskService.Instance.GetTask(reminderTaskPath);
                    if (staleReminderTask != null)
                    {
                        staleReminderTask.Definition.Triggers.Clear();
                        staleReminderTask.RegisterChanges();
                    }
                    return true;
                }

                // A TimeTrigger fires once, so for Single and Month only the next occurrence is
                // scheduled, ten minutes early. The following monthly occurrence needs another
                // upsert.
                switch (appointmentData.RepeatPolicy)
                {
                    case RepeatPolicy.Single:
                    case RepeatPolicy.Month:
                        scheduleTask.Definition.Triggers.Add(new TimeTrigger()
                        {
                            StartBoundary = nextDate.Value.AddMinutes(-10).LocalDateTime,
                            Enabled = appointmentData.IsEnabled,
                        });
                        break;
                    case RepeatPolicy.Week:
                        // The weekly trigger is anchored at StartDate minus ten minutes, so
                        // WeeksInterval counts from the first week. Its weekday comes from the
                        // next occurrence shifted by the same ten minutes: an appointment at 00:05
                        // on a Tuesday gives a trigger at 23:55 on Monday.
                        var scheduleCalcTime = appointmentData.StartDate.AddMinutes(-10).LocalDateTime;
                        var nextCalcTime = nextDate.Value.AddMinutes(-10).LocalDateTime;
                        scheduleTask.Definition.Triggers.Add(new WeeklyTrigger()
                        {
                            StartBoundary = scheduleCalcTime,
                            DaysOfWeek = DayOfWeekDictionary[nextCalcTime.DayOfWeek],
                            WeeksInterval = (short)appointmentData.WeeklyRepeat.WeekInterval,
                            Enabled = appointmentData.IsEnabled,
                        });
                        break;
                }

                scheduleTask.RegisterChanges();

                // Create Reminder Task
                var reminderTask = TaskService.Instance.GetTask(reminderTaskPath);

                // Built the same way as the appointment task, except that its action passes /r
                // instead of /a.
                if (reminderTask == null)
                {
                    TaskDefinition td = TaskService.Instance.NewTask();
                    td.RegistrationInfo.Author = "BRIVERIA";
                    td.RegistrationInfo.Date = DateTime.Now;
                    td.RegistrationInfo.Description = description;

                    td.Principal.LogonType = TaskLogonType.InteractiveToken;
                    td.Principal.RunLevel = TaskRunLevel.Highest;

                    if (!string.IsNullOrEmpty(LoginUser))
                    {
                        td.Principal.UserId = LoginUser;
                    }

                    td.Settings.WakeToRun = true;
                    td.Settings.StopIfGoingOnBatteries = false;
                    td.Settings.DisallowStartIfOnBatteries = false;

                    td.Actions.Add(new ExecAction(uiExePath, $"/s /r {appointmentData.AppointmentID}", appointmentData.ExePath));

                    TaskService.Instance.RootFolder.RegisterTaskDefinition(reminderTaskPath, td);
                    reminderTask = TaskService.Instance.GetTask(reminderTaskPath);
                }

                // Create Reminder Task Trigger
                reminderTask.Definition.Triggers.Clear();

                // Every defined mask member is tested. A trigger is added for each member whose
                // bit is set and that has an offset in ReminderTimespanDict. With 15Min and 1Day
                // set for an occurrence at 10:00, triggers land at 09:45 that day and at 10:00 the
                // day before.
                AdditionalReminderMask reminder = (AdditionalReminderMask)appointmentData.AdditionalReminder;
                switch (appointmentData.RepeatPolicy)
                {
                    case RepeatPolicy.Single:
                    case RepeatPolicy.Month:
                        foreach (var reminderValue in Enum.GetValues(typeof(AdditionalReminderMask)))
                        {
                            if (reminder.HasFlag((AdditionalReminderMask)reminderValue) &&
                                ReminderTimespanDict.TryGetValue((AdditionalReminderMask)reminderValue, out var timeSpan))
                            {
                                // Reminder times use the plain offset, without the ten-minute lead
                                // of the appointment task.
                                reminderTask.Definition.Triggers.Add(new TimeTrigger(nextDate.Value.Add(timeSpan).LocalDateTime) { Enabled = appointmentData.IsEnabled });
                            }
                        }
                        break;
                    case RepeatPolicy.Week:
                        foreach (var reminderValue in Enum.GetValues(typeof(AdditionalReminderMask)))
                        {
                            if (reminder.HasFlag((AdditionalReminderMask)reminderValue) &&
                                ReminderTimespanDict.TryGetValue((AdditionalReminderMask)reminderValue, out var timeSpan))
                            {
                                // As with the appointment task, the start is anchored at StartDate
                                // and the weekday is taken after the offset is applied. A two-day
                                // reminder for a Monday occurrence therefore repeats on Saturdays.
                                var scheduleCalcTime = appointmentData.StartDate.Add(timeSpan).LocalDateTime;
                                var nextCalcTime = nextDate.Value.Add(timeSpan).LocalDateTime;
                                reminderTask.Definition.Triggers.Add(new WeeklyTrigger()
                                {
                                    StartBoundary = scheduleCalcTime,
                                    DaysOfWeek = DayOfWeekDictionary[nextCalcTime.DayOfWeek],
                                    WeeksInterval = (short)appointmentData.WeeklyRepeat.WeekInterval,
                                    Enabled = appointmentData.IsEnabled,
                                });
                            }
                        }
                        break;
                }

                reminderTask.RegisterChanges();

                // When the next occurrence is less than ten minutes away or already past, its
                // trigger time has gone by, so the task runs at once. With the occurrence at 14:00
                // and the clock at 13:55, it starts now.
                var currentDate = DateTimeOffset.Now;
                if (currentDate > nextDate.Value.AddMinutes(-10))
                {
                    scheduleTask.Run();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Uses its own TaskService, which is disposed after both deletions. Returns true when both
        /// calls complete, and logs the error and returns false when either throws.
        /// </summary>
        public static bool RemoveAppointment(string appointmentID, ProductLine product, ILogger logger)
        {
            logger.LogInformation("Remove appointment [{AppointmentID}] for {ProductLine}", appointmentID, product);

            string achdulePath = string.Empty;
            string reminderPath = string.Empty;
            switch (product)
            {
                case ProductLine.ProArt:
                    achdulePath = ProArtAppointmentPath + appointmentID;
                    reminderPath = ProArtReminderPath + appointmentID;
                    break;
                case ProductLine.Medical:
                    achdulePath = MedicalAppointmentPath + appointmentID;
                    reminderPath = MedicalReminderPath + appointmentID;
                    break;
            }

            try
            {
                // Remove Task
                using (TaskService ts = new TaskService())
                {
                    // The false argument makes DeleteTask return quietly when the task does not
                    // exist, so removing an appointment twice is not an error.
                    ts.RootFolder.DeleteTask(achdulePath, false);
                    ts.RootFolder.DeleteTask(reminderPath, false);
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Remove Local Appointment Exception occurred.");
                return false;
            }
        }

        /// <summary>
        /// Gets the next start date/time for a recurring appointment schedule.
        /// Returns null when nothing should run again (e.g. expired once/monthly).
        /// </summary>
        /// <param name="schedule">Appointment schedule data.</param>
        /// <param name="from">Lookup lower bound (inclusive).</param>
        /// <returns>Next trigger date/time or null when no future run is available.</returns>
        public static DateTimeOffset? GetNextAppointmentDate(AppointmentScheduleData schedule, DateTimeOffset from)
        {
            DateTimeOffset start = schedule.StartDate;
            // lookupFrom keeps the search from starting before StartDate. The weekly loop still
            // compares candidates with from itself, while the monthly loop compares them with
            // lookupFrom.
            DateTimeOffset lookupFrom = from > start ? from : start;

            if (schedule.RepeatPolicy == RepeatPolicy.Week)
            {
                // Whole days from the start date to lookupFrom give the week number, which is
                // rounded down to a multiple of WeekInterval. With an interval of 2 and lookupFrom
                // 23 days after the start, week 3 becomes week 2.
                int startDayNumber = (int)(lookupFrom.Date - start.Date).TotalDays;
                int startWeekNumber = startDayNumber / 7;
                int firstInterval = startWeekNumber / schedule.WeeklyRepeat.WeekInterval * schedule.WeeklyRepeat.WeekInterval;

                // Eight repetitions are tried: weeks i, i+N and so on, where N is WeekInterval.
                for (int i = firstInterval; i < firstInterval + 8 * schedule.WeeklyRepeat.WeekInterval; i += schedule.WeeklyRepeat.WeekInterval)
                {
                    // weekBase is the start date moved forward by i whole weeks, so it keeps the
                    // start's weekday.
                    DateTime weekBase = start.Date.AddDays(i * 7);
                    DayOfWeek targetDay = schedule.WeeklyRepeat.DayOfWeek;

                    // https://learn.microsoft.com/en-us/dotnet/api/system.datetime.dayofweek?view=net-8.0#examples
                    // DayOfWeek counts from Sunday (0), so the offset may be negative
                    DateTime targetDate = weekBase.AddDays((int)targetDay - (int)weekBase.DayOfWeek);

                    // Sunday is not able to add properly
                    if (targetDate < weekBase)
                        targetDate = targetDate.AddDays(7);

                    // candidate is a DateTime of unspecified kind, so both the comparison with
                    // from and the DateTimeOffset constructor read it as local time.
                    DateTime candidate = targetDate.Add(start.TimeOfDay);
                    if (candidate >= from)
                        return new DateTimeOffset(candidate);
                }

                // None of the eight repetitions falls at or after from.
                return null;
            }

            if (schedule.RepeatPolicy == RepeatPolicy.Month)
            {
                // Counts calendar months between start and lookupFrom, ignoring days, and divides
                // by MonthInterval to find the first interval to try. A start in month 1 with an
                // interval of 3 and lookupFrom in month 8 gives 7 / 3 = 2, so the search begins
                // six months after the start. Up to 24 intervals are tried.
                int monthDiff = (lookupFrom.Year - start.Year) * 12 + (lookupFrom.Month - start.Month);
                int startInterval = monthDiff / schedule.MonthlyRepeat.MonthInterval;

                for (int i = startInterval; i < startInterval + 24; i++)
                {
                    // Only the year and month of monthBase are used; the day comes from
                    // MonthlyRepeat.Day.
                    DateTimeOffset monthBase = start.AddMonths(schedule.MonthlyRepeat.MonthInterval * i);
                    int day = schedule.MonthlyRepeat.Day;

                    // Days past the end of the month are clamped: Day 31 in a 30-day month gives
                    // the 30th, and in February it gives the 28th or 29th.
                    if (day > DateTime.DaysInMonth(monthBase.Year, monthBase.Month))
                        day = DateTime.DaysInMonth(monthBase.Year, monthBase.Month);

                    // The date is built at midnight in start's offset, then start's time of day is
                    // added, so every occurrence keeps the start's clock time.
                    DateTimeOffset candidate = new DateTimeOffset(new DateTime(monthBase.Year, monthBase.Month, day), start.Offset)
                        .Add(start.TimeOfDay);

                    if (candidate >= lookupFrom)
                    {
                        // A weekend occurrence moves to Monday, from Saturday by two days and from
                        // Sunday by one. The shift happens after the comparison with lookupFrom,
                        // so the returned value can be later than the candidate that matched.
                        if (schedule.PostoneToNextWorkingDay)
                        {
                            switch (candidate.DayOfWeek)
                            {
                                case DayOfWeek.Saturday:
                                    candidate = candidate.AddDays(2);
                                    break;
                                case DayOfWeek.Sunday:
                                    candidate = candidate.AddDays(1);
                                    break;
                            }
                        }

                        return candidate;
                    }
                }

                // No candidate within 24 intervals reached lookupFrom.
                return null;
            }

            // Once
            if (schedule.StartDate > from)
            {
                // Any policy other than Week or Month, including Single, ends here. The single
                // occurrence counts only if it is strictly after from, so a from equal to
                // StartDate gives null.
                return schedule.StartDate;
            }

            return null;
        }

        #endregion Public Methods
    }
}
