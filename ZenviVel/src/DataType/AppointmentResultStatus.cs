/*
 * Result codes for an appointment run: zero and positive values are idle or completion states, and
 * negative values are failures.
 */
namespace ZenviVel.DataType;
public enum AppointmentResultStatus
{
    Idle = 0,

    Success = 1,

    Cancelled = 2,
    Conflict = 3,

    CalibrateNow = 4,

    CalibratorError = -1,
    MonitorConnectionError = -2,
    CalibrateError = -3,
    NoTarget = -4,
    FileError = -5,
    MutexError = -6,
    CloudAppointmentCheckError = -7,
    MonitorNotConnected = -8,
    AppointmentNotExist = -10,
    TargetBrightnessOverCalibratorLimit = -11,
    UnknowError = -999
}
