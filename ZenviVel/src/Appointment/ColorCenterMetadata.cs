/*
 * Holds a task ID, a trigger time defaulting to construction time, and an appointment source,
 * local by default.
 */
using ZenviVel.DataType;
using System;

namespace ZenviVel.Appointment
{
    public class ColorCenterMetaData
    {
        public string TaskID { get; set; } = string.Empty;
        public DateTimeOffset TriggerTime { get; set; } = DateTimeOffset.Now;
        public AppointmentSource Source = AppointmentSource.Local;
    }
}
