/*
 * Defines the request objects, one per remote method, each deriving from RunMethodRequest, fixing
 * Name to that method's label and carrying its arguments as public properties. Sixteen classes are
 * declared and each sets a different Name. Every constructor argument is checked with a ?? throw,
 * so a null argument raises ArgumentNullException naming that parameter. A freshly built request
 * therefore has every argument filled, though the public setters still allow later changes. Ping,
 * Loop and GetCalibrationManagementState take no arguments and carry only their name, while many
 * others also carry a ProductLine.
 */
using H.IpcGenerators;
using H.Pipes;
using PelneZaContracts.DataType;

namespace ZenviVel.PelneZa
{
    /// <summary>
    /// Carries no payload; Name is the only value it sets.
    /// </summary>
    public class PingClientMethod : RunMethodRequest
    {
        public PingClientMethod()
        {
            Name = "Ping";
        }
    }

    public class LoopClientMethod : RunMethodRequest
    {
        public LoopClientMethod()
        {
            Name = "Loop";
        }
    }

    public class VerifyServiceClientMethod : RunMethodRequest
    {
        /// <summary>
        /// Both values are required; null throws, but empty strings pass the check unchanged.
        /// </summary>
        public VerifyServiceClientMethod(string timestamp,
            string token)
        {
            Name = "VerifyService";
            Timestamp = timestamp ?? throw new ArgumentNullException(nameof(timestamp));
            Token = token ?? throw new ArgumentNullException(nameof(token));
        }

        public string Timestamp { get; set; }

        public string Token { get; set; }
    }

    public class SetHDRStatusClientMethod : RunMethodRequest
    {
        /// <summary>
        /// The nullable parameters are unwrapped by ?? throw, so IsEnable and Product always hold a
        /// value once construction succeeds, even though the properties are typed nullable.
        /// </summary>
        public SetHDRStatusClientMethod(string deviceName,
            bool? isEnable,
            ProductLine? product)
        {
            Name = "SetHDRStatus";
            DeviceName = deviceName ?? throw new ArgumentNullException(nameof(deviceName));
            // For example, isEnable false is stored as false, while isEnable null throws
            // ArgumentNullException for "isEnable" before Product is checked.
            IsEnable = isEnable ?? throw new ArgumentNullException(nameof(isEnable));
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }
        public string DeviceName { get; set; }
        public bool? IsEnable { get; set; }

        public ProductLine? Product { get; set; }
    }

    public class SetColorFilterStatusClientMethod : RunMethodRequest
    {
        /// <summary>
        /// PelneZaHelper passes the current Windows user's SID string here, so the setting is
        /// addressed per user.
        /// </summary>
        public SetColorFilterStatusClientMethod(string sid,
            bool? isEnable)
        {
            Name = "SetColorFilterStatus";

            Sid = sid ?? throw new ArgumentNullException(nameof(sid));
            IsEnable = isEnable ?? throw new ArgumentNullException(nameof(isEnable));
        }

        public string Sid { get; set; }

        public bool? IsEnable { get; set; }
    }

    public class GetColorFilterStatusClientMethod : RunMethodRequest
    {
        /// <summary>
        /// The query needs only the SID; the status itself comes back through the caller, not
        /// through this object.
        /// </summary>
        public GetColorFilterStatusClientMethod(string sid)
        {
            Name = "GetColorFilterStatus";

            Sid = sid ?? throw new ArgumentNullException(nameof(sid));
        }

        public string Sid { get; set; }
    }

    public class SetNightLightStatusClientMethod : RunMethodRequest
    {
        public SetNightLightStatusClientMethod(string sid,
            bool? isEnable)
        {
            Name = "SetNightLightStatus";

            Sid = sid ?? throw new ArgumentNullException(nameof(sid));
            IsEnable = isEnable ?? throw new ArgumentNullException(nameof(isEnable));
        }
        public string Sid { get; set; }

        public bool? IsEnable { get; set; }
    }

    public class GetNightLightStatusClientMethod : RunMethodRequest
    {
        public GetNightLightStatusClientMethod(string sid)
        {
            Name = "GetNightLightStatus";

            Sid = sid ?? throw new ArgumentNullException(nameof(sid));
        }

        public string Sid { get; set; }
    }

    public class InstallIccProfileClientMethod : RunMethodRequest
    {
        /// <summary>
        /// Install takes a profile path, while the removal request below takes its value in a
        /// property named Profile.
        /// </summary>
        public InstallIccProfileClientMethod(string deviceName,
            string profilePath,
            ProductLine? product)
        {
            Name = "InstallIccProfile";

            DeviceName = deviceName ?? throw new ArgumentNullException(nameof(deviceName));
            ProfilePath = profilePath ?? throw new ArgumentNullException(nameof(profilePath));
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }
        public string DeviceName { get; set; }

        public string ProfilePath { get; set; }

        public ProductLine? Product { get; set; }
    }

    public class RemoveIccProfileClientMethod : RunMethodRequest
    {
        public RemoveIccProfileClientMethod(string deviceName,
            string profile,
            ProductLine? product)
        {
            Name = "RemoveIccProfile";

            DeviceName = deviceName ?? throw new ArgumentNullException(nameof(deviceName));
            Profile = profile ?? throw new ArgumentNullException(nameof(profile));
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }
        public string DeviceName { get; set; }
        public string Profile { get; set; }

        public ProductLine? Product { get; set; }
    }

    public class EnableDeviceProfileClientMethod : RunMethodRequest
    {
        /// <summary>
        /// Unlike most requests here, this one carries no ProductLine.
        /// </summary>
        public EnableDeviceProfileClientMethod(string devicePath,
            bool? isEnabled)
        {
            Name = "EnableDeviceProfile";

            DevicePath = devicePath ?? throw new ArgumentNullException(nameof(devicePath));
            IsEnabled = isEnabled ?? throw new ArgumentNullException(nameof(isEnabled));
        }

        public string DevicePath { get; set; }

        public bool? IsEnabled { get; set; }
    }

    public class GetCalibrationManagementStateClientMethod : RunMethodRequest
    {
        public GetCalibrationManagementStateClientMethod()
        {
            Name = "GetCalibrationManagementState";
        }
    }

    public class SetCalibrationManagementStateClientMethod : RunMethodRequest
    {

        /// <summary>
        /// A null isEnabled throws before product is examined, so the first missing argument is the
        /// one reported.
        /// </summary>
        public SetCalibrationManagementStateClientMethod(bool? isEnabled,
            ProductLine? product)
        {
            Name = "SetCalibrationManagementState";

            IsEnabled = isEnabled ?? throw new ArgumentNullException(nameof(isEnabled));
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }

        public bool? IsEnabled { get; set; }

        public ProductLine? Product { get; set; }
    }

    public class UpsertAppointmentClientMethod : RunMethodRequest
    {
        /// <summary>
        /// All three arguments are required; LastTriggerDate is stored as a non-null DateTimeOffset
        /// even though the property is nullable.
        /// </summary>
        public UpsertAppointmentClientMethod(AppointmentScheduleData appointmentScheduleData,
            DateTimeOffset? lastTriggerDate,
            ProductLine? product)
        {
            Name = "UpsertAppointment";

            AppointmentScheduleData = appointmentScheduleData ?? throw new ArgumentNullException(nameof(appointmentScheduleData));
            LastTriggerDate = lastTriggerDate ?? throw new ArgumentNullException(nameof(lastTriggerDate));
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }

        public AppointmentScheduleData? AppointmentScheduleData { get; set; }
        public DateTimeOffset? LastTriggerDate { get; set; }

        public ProductLine? Product { get; set; }
    }

    public class RemoveAppointmentClientMethod : RunMethodRequest
    {
        /// <summary>
        /// The appointment is identified only by its ID string; an empty string is accepted.
        /// </summary>
        public RemoveAppointmentClientMethod(string appointmentID,
            ProductLine? product)
        {
            Name = "RemoveAppointment";

            AppointmentID = appointmentID ?? throw new ArgumentNullException(nameof(appointmentID));
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }

        public string AppointmentID { get; set; }

        public ProductLine? Product { get; set; }
    }

    public class RestartAppWithAdminClientMethod : RunMethodRequest
    {
        /// <summary>
        /// Product is the only argument this request carries.
        /// </summary>
        public RestartAppWithAdminClientMethod(ProductLine? product)
        {
            Name = "RestartAppWithAdmin";

            Product = product ?? throw new ArgumentNullException(nameof(product));
        }

        public ProductLine? Product { get; set; }
    }
}
