/*
 * Holds one appointment's settings, serialized as a whole to a JSON file named after its ID in a
 * local or cloud folder chosen by Source. Next run times come two ways: GetNextService asks
 * Windows Task Scheduler for the task registered under TaskSchedulePath plus ID, while
 * GetNextAppointmentDate and the GetNextDate overloads compute dates from StartDate, Repeat and
 * the weekly or monthly settings. The display properties format these results and are marked
 * JsonIgnore, so serializing never runs them and never queries the scheduler. Equals and
 * GetHashCode cover the same members, and CompareTo orders appointments newest-created first.
 */
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using ZenviVel.Calibrator;
using ZenviVel.CalibrationTarget;
using ZenviVel.DataType;
using ZenviVel.Language;
using ZenviVel.Utilities;
using PelneZaContracts.DataType;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZenviVel.Appointment
{
    public class AppointmentData : IComparable<AppointmentData>
    {
        public string ModelName { get; set; } = "";
        public string SerialNumber { get; set; } = "";

        /// <summary>
        /// Names both the JSON file (ID plus .json) and the Task Scheduler task under
        /// TaskSchedulePath, so changing it after saving or scheduling detaches the object from its
        /// file and task.
        /// </summary>
        public string ID { get; set; } = "";
        public bool IsEnabled { get; set; } = true;
        /// <summary>
        /// SaveAppointment writes to the cloud folder only for Cloud; every other value goes to the
        /// local folder.
        /// </summary>
        public AppointmentSource Source { get; set; } = AppointmentSource.Local;

        /// <summary>
        /// Set to construction time; CompareTo, and therefore list sorting, orders by it with the
        /// newest first, and CreateDateString prints its date.
        /// </summary>
        public DateTimeOffset CreatedDate { get; set; } = DateTimeOffset.Now;
        public AppointmentStatus Status { get; set; } = AppointmentStatus.Ready;
        public AppointmentResultStatus LastResult { get; set; } = AppointmentResultStatus.Idle;
        /// <summary>
        /// Offset in whole hours: Offset.Hours drops the minutes, so a machine at +05:30 stores 5.
        /// GetNextCalibrateTime converts to this offset for display.
        /// </summary>
        public int UTC { get; set; } = DateTimeOffset.Now.Offset.Hours;

        /// <summary>
        /// The effect date of the appointment.
        /// Leave null or minimum value to indicate that it has no effect date and will only be executed once.
        /// </summary>
        private DateTimeOffset? _startDate = null;
        /// <summary>
        /// When null, GetNextAppointmentDate returns null and GetNextDate(DateTimeOffset) returns
        /// MinValue, whatever Repeat says.
        /// </summary>
        public DateTimeOffset? StartDate { get => _startDate; set => _startDate = value; }
        public DateTimeOffset LastExecuteDate { get; set; } = DateTimeOffset.MinValue;

        /// <summary>
        /// Repeat mode selection
        /// 0:no repeat
        /// 1:weekly repeat
        /// 2:monthly repeat
        /// </summary>
        public RepeatPolicy Repeat { get; set; } = RepeatPolicy.Single;
        /// <summary>
        /// Defaults to every fourth week on Friday; WeekInterval sets both the step and the scan
        /// window in the date methods.
        /// </summary>
        public WeeklyRepeat WeeklyRepeat { get; set; } = new()
        {
            WeekInterval = 4,
            DayOfWeek = DayOfWeek.Friday,
        };
        /// <summary>
        /// Defaults to every sixth month on day 1; a Day past the end of a month is clamped to that
        /// month's last day by both date calculations.
        /// </summary>
        public MonthlyRepeat MonthlyRepeat { get; set; } = new() { MonthInterval = 6, Day = 1 };

        /// <summary>
        /// Additional actions performed after calibration (e.g. shutdown, restart)
        /// the display screen brightness will be automatically set to 100 if a shutdown or restart is selected.
        /// </summary>
        public ActionAfterCalibrationPolicy ActionAfterCalibration { get; set; } = ActionAfterCalibrationPolicy.NoAction;

        /// <summary>
        /// Weather the execution time should be postponed to the next working day
        /// if it is on weekend.
        /// </summary>
        public bool PostoneToNextWorkingDay { get; set; } = false;
        public TimeSpan PostoneTime { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// Weather the calibrator should warm up process or not.
        /// </summary>
        public bool AutoWarmUp { get; set; } = true;

        /// <summary>
        /// PresetMode selection ( -1 for unchanged );
        /// </summary>
        public List<int>? PresetModeTargets { get; set; } = null;

        /// <summary>
        /// UserMode Calibration target brightness/colorgamut/gamma settings.
        /// </summary>
        public UserModeTarget? UserModeTarget { get; set; } = null;

        /// <summary>
        /// Additional toast notification.
        /// </summary>
        public bool IsAdditionalReminder { get; set; } = false;
        public bool IsReminderFifteenMinute { get; set; } = false;
        public bool IsReminderThirtyMinute { get; set; } = false;
        public bool IsReminderOneHour { get; set; } = false;
        public bool IsReminderTwoHour { get; set; } = false;
        public bool IsReminderOneDay { get; set; } = false;
        public bool IsReminderTwoDay { get; set; } = false;

        public string Tag { get; set; } = string.Empty;

        /// <summary>
        /// Set by AppointmentHelper.AddModifyCloudAppointment for single appointments whose start
        /// is missing or past; such appointments are then skipped by GetCloudAppointments and are
        /// not passed on for scheduling.
        /// </summary>
        public bool IsTimeArrived { get; set; } = false;
        public int SaveMode { get; set; } = 0;

        public int NextRunTimestamp { get; set; } = 0;
        public string CalibratorName { get; set; } = "";
        public CalibratorProfile CalibratorProfile { get; set; } = new CalibratorProfile();
        public bool UseEmbeddedCalibratorBackup { get; set; } = false;

        // Task schedule Path.
        public const string TaskSchedulePath = @"BRIVERIA\BriveriaZenviVel\Appointment\";

        /// <summary>
        /// Get next service time from Task Scheduler (Almost be used in ProArtAgentApp)
        /// </summary>
        /// <returns></returns>
        public DateTimeOffset? GetNextService()
        {
            // Only ArgumentOutOfRangeException is caught; any other failure from the Task
            // Scheduler calls reaches the caller.
            try
            {
                // The TaskService connection is disposed when the block ends, on every return
                // path.
                using (TaskService ts = new TaskService())
                {
                    string taskPath = TaskSchedulePath;
                    // A missing task gives null, returned below and shown as "--" by
                    // GetNextServiceDate.
                    Microsoft.Win32.TaskScheduler.Task? task = ts.GetTask(taskPath + ID);
                    if (task != null)
                    {
                        // Monthly repeat.
                        if (Repeat == RepeatPolicy.Month)
                        {
                            // Every branch reports the task's next run time plus ten minutes; only
                            // in monthly mode is that time first checked against the local clock.
                            var runDate = task.NextRunTime.AddMinutes(10);
                            // 2023/3/30: Because endboundary will make next run time lose, let get all firetimes and check this time is triggered or not.
                            // Result may not so accurate
                            if(runDate.CompareTo(DateTimeOffset.Now.LocalDateTime) > 0)
                            {
                                return new DateTimeOffset(task.NextRunTime).AddMinutes(10);
                            }
                            else
                            {
                                // When the task's time is not in the future, the date is computed
                                // from StartDate and MonthlyRepeat instead; that gives MinValue
                                // when StartDate is null, which GetNextServiceDate also shows as
                                // "--".
                                return GetNextDate();
                            }
                        }
                        else
                        {
                            // new DateTimeOffset(DateTime) takes its offset from the DateTime's
                            // Kind, using the machine's local offset for local or unspecified
                            // values.
                            return new DateTimeOffset(task.NextRunTime).AddMinutes(10);
                        }
                    }

                    return null;
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                Console.WriteLine(e.Message);
                // A run time near DateTime.MinValue, on a machine ahead of UTC, falls outside the
                // DateTimeOffset range when converted and throws; returning MinValue makes callers
                // treat it like no date.
                return DateTimeOffset.MinValue;
            }
        }

        /// <summary>
        /// Get next date for appointment.
        /// </summary>
        /// <param name="from"></param>
        /// <returns></returns>
        public DateTimeOffset? GetNextAppointmentDate(DateTimeOffset from)
        {
            DateTimeOffset baseDate;
            // No StartDate means no schedule at all, so null is returned before any repeat mode is
            // considered.
            if (!StartDate.HasValue)
                return null;
            baseDate = StartDate.Value;

            DateTimeOffset baseDateTime;
            // The interval index below is estimated from whichever of from and StartDate is later,
            // so a future StartDate starts the scan at index 0.
            baseDateTime = from > baseDate ? from : baseDate;

            if (Repeat == RepeatPolicy.Week)
            {
                // Example: StartDate 1 Jan and from 20 Feb gives 50 days, 7 weeks, and with
                // WeekInterval 4 a baseIndex1 of 4, the last week on the interval's cadence.
                int diffDays = (int)(baseDateTime.Date - baseDate.Date).TotalDays;
                int weeks = diffDays / 7;
                // Integer division floors the week count to a multiple of WeekInterval; a
                // WeekInterval of 0 throws DivideByZeroException here.
                int baseIndex1 = weeks / WeeklyRepeat.WeekInterval * WeeklyRepeat.WeekInterval;

                // Up to eight intervals are scanned from the estimate, as the service does when it
                // schedules the task.
                for (int i = baseIndex1; i < baseIndex1 + 8 * WeeklyRepeat.WeekInterval; i += WeeklyRepeat.WeekInterval)
                {
                    // Each candidate week begins i weeks after StartDate's date, and i stays a
                    // multiple of WeekInterval, so candidates keep StartDate's cadence.
                    DateTime baseDayOfWeek = baseDate.Date.AddDays(i * 7);
                    // Moves to the target weekday within the Sunday-based week, and the check
                    // below pushes a day before the week start forward by 7. Example: week start
                    // Wednesday (3), target Monday (1): -2 days, then +7, giving the following
                    // Monday.
                    DateTime nextDate = baseDayOfWeek.AddDays((int)WeeklyRepeat.DayOfWeek - (int)baseDayOfWeek.DayOfWeek);
                    if (nextDate < baseDayOfWeek)
                        nextDate = nextDate.AddDays(7);
                    // Adds StartDate's clock time; next has unspecified Kind, so the cast below
                    // gives it this machine's offset rather than StartDate's.
                    DateTime next = nextDate.Add(baseDate.TimeOfDay);
                    // The first candidate at or after from is returned, without any weekend
                    // postponement; if none of the eight qualifies, control reaches the final
                    // return null.
                    if ((DateTimeOffset)next >= from)
                        return (DateTimeOffset)next;
                }
            }
            else if (Repeat == RepeatPolicy.Month)
            {
                // Whole calendar months between the two dates, ignoring days: StartDate 15 Jan and
                // from 20 Aug give 7, and with MonthInterval 6 baseIndex2 is 1.
                int diffMonths = (baseDateTime.Year - baseDate.Year) * 12 + baseDateTime.Month - baseDate.Month;
                // A MonthInterval of 0 throws DivideByZeroException here.
                int baseIndex2 = diffMonths / MonthlyRepeat.MonthInterval;

                // Up to 24 intervals are tried; if none qualifies, control reaches the final null.
                for (int index = baseIndex2; index < baseIndex2 + 24; index++)
                {
                    // Stepping from StartDate by whole intervals keeps the cadence; in the
                    // example, index 1 gives 15 Jul and index 2 the next 15 Jan.
                    DateTimeOffset nextMonth = baseDate.AddMonths(MonthlyRepeat.MonthInterval * index);
                    int day = MonthlyRepeat.Day;
                    // Clamp: Day 31 in a 30-day month becomes 30, and in a leap-year February 29.
                    if (day > DateTime.DaysInMonth(nextMonth.Year, nextMonth.Month))
                        day = DateTime.DaysInMonth(nextMonth.Year, nextMonth.Month);

                    // Rebuilt at midnight in StartDate's offset, then StartDate's clock time is
                    // added; with Day 1 the example yields 1 Jul, then 1 Jan of the next year.
                    DateTimeOffset next = new DateTimeOffset(nextMonth.Year, nextMonth.Month, day, 0, 0, 0, baseDate.Offset).Add(baseDate.TimeOfDay);
                    // Checked against baseDateTime: in the example 1 Jul is before 20 Aug, so the
                    // loop moves on and returns 1 Jan.
                    if (next >= baseDateTime)
                    {
                        // Saturday moves two days and Sunday one, both landing on Monday; the
                        // moved date is returned without being tested again.
                        if (PostoneToNextWorkingDay)
                        {
                            switch (next.DayOfWeek)
                            {
                                case DayOfWeek.Saturday:
                                    next = next.AddDays(2);
                                    break;
                                case DayOfWeek.Sunday:
                                    next = next.AddDays(1);
                                    break;
                            }
                        }
                        return next;
                    }
                }
            }
            else // no repeat
            {
                // Single and any other Repeat value return StartDate unchanged, even when it lies
                // before from.
                return StartDate;
            }

            return null;
        }

        /// <summary>
        /// Get next date.
        /// </summary>
        /// <returns></returns>
        public DateTimeOffset GetNextDate(DateTimeOffset baseDateTime)
        {
            // Unlike GetNextAppointmentDate, a missing StartDate yields MinValue instead of null.
            if (!StartDate.HasValue)
                return DateTimeOffset.MinValue;

            DateTimeOffset baseDate = StartDate.Value;
            // _date is the candidate that gets advanced; baseDate stays fixed and supplies the
            // month and clock time.
            DateTimeOffset _date = StartDate.Value;
            switch (Repeat)
            {
                case RepeatPolicy.Single:
                    {
                        return baseDate;
                    }
                case RepeatPolicy.Week:
                    {
                        // Days from StartDate's weekday to the target weekday, wrapped into 0..6:
                        // Wednesday (3) to Monday (1) is -2, which becomes 5.
                        int dayOffset = (int)WeeklyRepeat.DayOfWeek - (int)baseDate.DayOfWeek;
                        if (dayOffset < 0)
                        {
                            dayOffset += 7; // calculate next day.
                        }
                        _date = _date.AddDays(dayOffset);

                        // Steps whole intervals until reaching baseDateTime; an equal time stops
                        // the loop, so a candidate exactly at baseDateTime is returned. Weekly
                        // dates are not moved off weekends.
                        while (baseDateTime.CompareTo(_date) > 0)
                        {
                            _date = _date.AddDays(7 * WeeklyRepeat.WeekInterval);
                        }
                        return _date;
                    }
                case RepeatPolicy.Month:
                    {
                        int _repeatDate = 1;
                        // The first candidate falls in StartDate's own month, with Day clamped to
                        // that month's length.
                        int _DaysInTargetMonth = DateTime.DaysInMonth(baseDate.Year, baseDate.Month);
                        if (MonthlyRepeat.Day > _DaysInTargetMonth)
                        {
                            _repeatDate = _DaysInTargetMonth;
                        }
                        else
                        {
                            _repeatDate = MonthlyRepeat.Day;
                        }
                        // Seconds are dropped; the clock time comes from StartDate's hour and
                        // minute.
                        _date = new DateTimeOffset(baseDate.Year, baseDate.Month, _repeatDate, baseDate.Hour, baseDate.Minute, 0, baseDate.Offset);

                        // A day earlier than StartDate moves one month on: StartDate 20 Mar with
                        // Day 1 gives 1 Mar, then 1 Apr.
                        if (_date.CompareTo(baseDate) < 0)
                        {
                            _date = _date.AddMonths(1);
                        }

                        while (_date.CompareTo(baseDateTime) < 0)
                        {
                            // AddMonths clamps to the shorter month, so the day is rebuilt each
                            // step: Day 31 monthly from 31 Jan gives 29 Feb in a leap year, then
                            // 29 Mar, which is rebuilt to 31 Mar.
                            _date = _date.AddMonths(MonthlyRepeat.MonthInterval);
                            _DaysInTargetMonth = DateTime.DaysInMonth(_date.Year, _date.Month);
                            if (_DaysInTargetMonth < MonthlyRepeat.Day)
                            {
                                // The new DateTime has unspecified Kind, so assigning it to _date
                                // gives it this machine's offset, not StartDate's.
                                _date = new DateTime(_date.Year, _date.Month, _DaysInTargetMonth, baseDate.Hour, baseDate.Minute, 0);
                            }
                            else
                            {
                                _date = new DateTime(_date.Year, _date.Month, MonthlyRepeat.Day, baseDate.Hour, baseDate.Minute, 0);
                            }
                        }
                        // Only the monthly case postpones weekends, once and after the loop, on
                        // the value returned.
                        if (PostoneToNextWorkingDay)
                        {
                            if (_date.DayOfWeek == DayOfWeek.Saturday)
                            {
                                return _date.AddDays(2);
                            }
                            else if (_date.DayOfWeek == DayOfWeek.Sunday)
                            {
                                return _date.AddDays(1);
                            }
                        }
                        return _date;
                    }
                default:
                    break;
            }
            return baseDateTime; /// Error fail back to current time.
        }

        public DateTimeOffset GetNextDate()
        {

            // A null from GetNextAppointmentDate (no StartDate, or no match within the scanned
            // intervals) becomes MinValue, which callers compare against.
            return GetNextAppointmentDate(DateTimeOffset.Now) ?? DateTimeOffset.MinValue;
        }

        /// <summary>
        /// Save appointment
        /// </summary>
        /// <returns></returns>
        public bool SaveAppointment()
        {
            // Serializes every public property not marked JsonIgnore, so the computed display
            // strings below stay out of the file.
            string temps = JsonConvert.SerializeObject(this, Formatting.Indented);
            string path = "";
            if (Source == AppointmentSource.Cloud)
            {
                path = Path.GetFullPath(FileHelper.CloudAppointmentPath);
            }
            else
            {
                path = Path.GetFullPath(FileHelper.AppointmentPath);
            }
            // The same ID always maps to the same file name in the chosen folder.
            string filename = ID + ".json";

            // Success is whatever FileHelper.SafeWriteAllText reports; the arguments are content,
            // folder, then file name.
            return FileHelper.SafeWriteAllText(temps, path, filename);
        }

        private DateTimeOffset GetToday(DateTimeOffset trigger)
        {
            // Midnight of the trigger's calendar day, keeping the trigger's offset rather than
            // converting to local time.
            return new DateTimeOffset(trigger.Year, trigger.Month, trigger.Day, 0, 0, 0, trigger.Offset);
        }

        [JsonIgnore]
        public string GetNextServiceDate
        {
            get
            {
                // Queries Task Scheduler on every read, through GetNextService.
                DateTimeOffset? nextTime = GetNextService();

                if (nextTime != null && nextTime != DateTimeOffset.MinValue)
                {
                    // Shown in local time; "/" in a custom format is replaced by the current
                    // culture's date separator.
                    return ((DateTimeOffset)nextTime).ToLocalTime().ToString("yyyy/MM/dd HH:mm");
                }
                else
                {
                    return "--";
                }
            }
        }
        [JsonIgnore]
        public string GetNextCalibrateDate
        {
            // Formats the computed date as is, so with no next date it prints 0001/01/01 with the
            // culture's separator.
            get => GetNextDate().ToString("yyyy/MM/dd") ?? "";
        }
        [JsonIgnore]
        public string GetNextCalibrateTime
        {
            get
            {
                DateTimeOffset time = GetNextDate();
                // MinValue (no next date) has no earlier time to move to at a negative offset.
                if (time != DateTimeOffset.MinValue)
                    time = time.ToOffset(new TimeSpan(UTC, 00, 00));
                string utcString = UTC >= 0 ? $"+{UTC}" : $"{UTC}";
                // For a next date at 01:00 UTC and UTC = 8 this yields 09:00(UTC+8); with no next
                // date, MinValue's own 00:00 is printed.
                return time.ToString("HH:mm") + "(UTC" + utcString + ")";
            }
        }
        [JsonIgnore]
        public string GetNextCalibrateDateTime
        {
            get
            {
                DateTimeOffset time = GetNextDate();
                // The UTC suffix is added only when the offset differs from this machine's. It shows
                // StartDate's offset, or MinValue's own when StartDate is not set.
                if (time.Offset != DateTimeOffset.Now.Offset)
                {
                    // "+#;-#;0" prints +8 for an eight-hour offset, -5 for minus five and 0 for
                    // none.
                    return time.ToString("yyyy/MM/dd HH:mm") + " (UTC " + (StartDate ?? time).Offset.Hours.ToString("+#;-#;0") + ")";
                }
                else
                {
                    // Same offset as this machine, so no suffix is added.
                    return time.ToString("yyyy/MM/dd HH:mm") ?? "";
                }
            }
        }

        [JsonIgnore]
        public string RepeatBriefString
        {
            get
            {
                switch (Repeat)
                {
                    case RepeatPolicy.Single:
                    default:
                        // Single and any unrecognized Repeat value share the no-repeat text.
                        return Resource.string_no_repeat;
                    case RepeatPolicy.Week:
                        // Placeholders 0 and 1 take the interval and the weekday, which prints as
                        // its English enum name.
                        return string.Format(Resource.string_repeat_weekly_brief, WeeklyRepeat.WeekInterval, WeeklyRepeat.DayOfWeek);
                    case RepeatPolicy.Month:
                        // Placeholder 1 takes the configured Day, not the day clamped to a shorter
                        // month.
                        return string.Format(Resource.string_repeat_monthly_brief, MonthlyRepeat.MonthInterval, MonthlyRepeat.Day);
                }
            }
        }

        [JsonIgnore]
        public string CreateDateString
        {
            // Printed in CreatedDate's own offset.
            get => CreatedDate.ToString("yyyy/MM/dd");
        }

        public override bool Equals(object? obj)
        {
            // Member-wise equality used by AppointmentHelper.AddModifyCloudAppointment to decide
            // whether to rewrite a cloud appointment. CreatedDate and StartDate compare as
            // instants, so one moment in two offsets is equal; List<int> uses its default
            // comparer, which compares references, so two separately built lists with the same
            // numbers are unequal.
            return obj is AppointmentData data
                && ModelName == data.ModelName
                && SerialNumber == data.SerialNumber
                && ID == data.ID
                && IsEnabled == data.IsEnabled
                && Source == data.Source
                && CreatedDate.Equals(data.CreatedDate)
                && Status == data.Status
                && LastResult == data.LastResult
                && UTC == data.UTC
                && StartDate.Equals(data.StartDate)
                && LastExecuteDate.Equals(data.LastExecuteDate)
                && Repeat == data.Repeat
                && EqualityComparer<WeeklyRepeat>.Default.Equals(WeeklyRepeat, data.WeeklyRepeat)
                && EqualityComparer<MonthlyRepeat>.Default.Equals(MonthlyRepeat, data.MonthlyRepeat)
                && ActionAfterCalibration == data.ActionAfterCalibration
                && PostoneToNextWorkingDay == data.PostoneToNextWorkingDay
                && PostoneTime.Equals(data.PostoneTime)
                && AutoWarmUp == data.AutoWarmUp
                && EqualityComparer<List<int>?>.Default.Equals(PresetModeTargets, data.PresetModeTargets)
                && EqualityComparer<UserModeTarget?>.Default.Equals(UserModeTarget, data.UserModeTarget)
                && IsAdditionalReminder == data.IsAdditionalReminder
                && IsReminderFifteenMinute == data.IsReminderFifteenMinute
                && IsReminderThirtyMinute == data.IsReminderThirtyMinute
                && IsReminderOneHour == data.IsReminderOneHour
                && IsReminderTwoHour == data.IsReminderTwoHour
                && IsReminderOneDay == data.IsReminderOneDay
                && IsReminderTwoDay == data.IsReminderTwoDay
                && Tag == data.Tag
                && SaveMode == data.SaveMode
                && NextRunTimestamp == data.NextRunTimestamp
                && IsTimeArrived == data.IsTimeArrived
                && CalibratorName == data.CalibratorName
                && EqualityComparer<CalibratorProfile>.Default.Equals(CalibratorProfile, data.CalibratorProfile)
                && UseEmbeddedCalibratorBackup == data.UseEmbeddedCalibratorBackup;
        }

        public override int GetHashCode()
        {
            // Hashes the same members Equals compares, so equal objects hash alike as long as the
            // nested types' hashes follow their Equals; all members are settable, so changing one
            // after the object is placed in a hashed collection makes it unfindable there.
            HashCode hash = new HashCode();
            hash.Add(ModelName);
            hash.Add(SerialNumber);
            hash.Add(ID);
            hash.Add(IsEnabled);
            hash.Add(Source);
            hash.Add(CreatedDate);
            hash.Add(Status);
            hash.Add(LastResult);
            hash.Add(UTC);
            hash.Add(StartDate);
            hash.Add(LastExecuteDate);
            hash.Add(Repeat);
            hash.Add(WeeklyRepeat);
            hash.Add(MonthlyRepeat);
            hash.Add(ActionAfterCalibration);
            hash.Add(PostoneToNextWorkingDay);
            hash.Add(PostoneTime);
            hash.Add(AutoWarmUp);
            hash.Add(PresetModeTargets);
            hash.Add(UserModeTarget);
            hash.Add(IsAdditionalReminder);
            hash.Add(IsReminderFifteenMinute);
            hash.Add(IsReminderThirtyMinute);
            hash.Add(IsReminderOneHour);
            hash.Add(IsReminderTwoHour);
            hash.Add(IsReminderOneDay);
            hash.Add(IsReminderTwoDay);
            hash.Add(Tag);
            hash.Add(SaveMode);
            hash.Add(NextRunTimestamp);
            hash.Add(IsTimeArrived);
            hash.Add(CalibratorName);
            hash.Add(CalibratorProfile);
            hash.Add(UseEmbeddedCalibratorBackup);
            return hash.ToHashCode();
        }

        public int CompareTo(AppointmentData? other)
        {
            // A null other sorts after this one.
            if (other == null)
                return -1;
            // Negated so the later CreatedDate comes first: if this was created after other,
            // CreatedDate.CompareTo gives 1 and the result is -1.
            return (-1) * CreatedDate.CompareTo(other.CreatedDate);
        }
    }
}
