using PelneZaContracts.DataType;
using System;
using System.Threading.Tasks;

namespace PelneZaContracts
{
    /// <summary>
    /// Every call returns a Task, so each implementation may complete asynchronously and callers
    /// await the result.
    /// </summary>
    public interface IPelneZaContract
    {
        Task<bool> Ping();

        Task Loop();

        /// <summary>
        /// Takes a timestamp and a token as strings; the check that pairs them happens in the
        /// implementation.
        /// </summary>
        Task<bool> VerifyService(string timestamp, string token);

        #region -- Color Manager --
        /// <summary>
        /// Nullable flags and product lines let a caller omit a value, so implementations must
        /// decide what a null means.
        /// </summary>
        Task<bool> SetHDRStatus(string deviceName, bool? isEnable, ProductLine? product);

        /// <summary>
        /// The colour filter and night light calls are keyed by a sid string rather than by a
        /// device name.
        /// </summary>
        Task<bool> SetColorFilterStatus(string sid, bool? isEnable);

        Task<bool> GetColorFilterStatus(string sid);

        Task<bool> SetNightLightStatus(string sid, bool? isEnable);
        
        Task<bool> GetNightLightStatus(string sid);

        /// <summary>
        /// profilePath is a file path, while RemoveIccProfile takes a profile name or path string
        /// for the same device.
        /// </summary>
        Task<bool> InstallIccProfile(string deviceName, string profilePath, ProductLine? product);

        Task<bool> RemoveIccProfile(string deviceName, string profile, ProductLine? product);

        /// <summary>
        /// This call is keyed by a device path, not the device name used by the HDR and ICC profile
        /// calls.
        /// </summary>
        Task<bool> EnableDeviceProfile(string devicePath, bool? isEnabled);

        Task<bool> GetCalibrationManagementState();

        Task<bool> SetCalibrationManagementState(bool? isEnabled, ProductLine? product);
        
        #endregion

        #region -- Scanio --

        /// <summary>
        /// Update if appontment already exists, otherwise insert new appointment.
        /// </summary>
        /// <param name="appointmentScheduleData"></param>
        /// <param name="lastTriggerDate">The last trigger date and time, since the time might be changed by the user, we need to record the last trigger date and time for checking.
        /// usually record it by new DateTimeOffset(currentTime.Year, currentTime.Month, currentTime.Day, 0, 0, 0, 0, TimeSpan.Zero) and compare it with the new DateTimeOffset(currentTime.Year, currentTime.Month, currentTime.Day, 0, 0, 0, 0, TimeSpan.Zero)</param>
        Task<bool> UpsertAppointment(AppointmentScheduleData appointmentScheduleData, DateTimeOffset? lastTriggerDate, ProductLine? product);

        /// <summary>
        /// appointmentID should match the AppointmentID given to UpsertAppointment.
        /// </summary>
        Task<bool> RemoveAppointment(string appointmentID, ProductLine? product);

        Task<bool> RestartAppWithAdmin(ProductLine? product);

        #endregion
    }
}
