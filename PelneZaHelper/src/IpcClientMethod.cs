/*
 * Defines the request objects that each name one remote operation and carry its arguments. Every
 * class derives from RunMethodRequest, sets Name to a constant string in its constructor, and
 * exposes its arguments as public get/set properties. Each constructor throws
 * ArgumentNullException for any null argument, including the nullable bool, ProductLine and
 * DateTimeOffset parameters, so a freshly built request has every property filled. Empty strings
 * pass, because only null is checked. Several requests share the same property shape, so Name is
 * the only field that tells them apart.
 */
using H.IpcGenerators;
using PelneZaContracts.DataType;
using System;

namespace PelneZaHelper;

/// <summary>
/// Ping and Loop take no arguments; Name is the only value they carry.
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
    public string Timestamp { get; set; }
    public string Token { get; set; }

    /// <summary>
    /// Both values are required but not validated further, so an empty timestamp or token is
    /// accepted.
    /// </summary>
    public VerifyServiceClientMethod(string timestamp, string token)
    {
        Name = "VerifyService";
        Timestamp = timestamp ?? throw new ArgumentNullException(nameof(timestamp));
        Token = token ?? throw new ArgumentNullException(nameof(token));
    }

}
public class SetHDRStatusClientMethod : RunMethodRequest
{
    public string DeviceName { get; set; }
    /// <summary>
    /// The property is nullable, but the constructor rejects null, so after construction IsEnable
    /// is true or false. It becomes null only if it is assigned later through the public setter.
    /// The same holds for every bool?, ProductLine? and DateTimeOffset? property in these classes.
    /// </summary>
    public bool? IsEnable { get; set; }
    public ProductLine? Product { get; set; }
    public SetHDRStatusClientMethod(string deviceName, bool? isEnable, ProductLine? product)
    {
        Name = "SetHDRStatus";
        DeviceName = deviceName ?? throw new ArgumentNullException(nameof(deviceName));
        // The ?? throw on a bool? yields a plain bool, which is stored back into the nullable
        // property. False passes, and only a missing value throws.
        IsEnable = isEnable ?? throw new ArgumentNullException(nameof(isEnable));
        Product = product ?? throw new ArgumentNullException(nameof(product));
    }


}

/// <summary>
/// This class has the same Sid plus IsEnable shape as SetNightLightStatusClientMethod, and only the
/// Name string differs. Copying one into the other without changing Name would request the other
/// operation.
/// </summary>
public class SetColorFilterStatusClientMethod : RunMethodRequest
{
    public string Sid { get; set; }
    public bool? IsEnable { get; set; }
    public SetColorFilterStatusClientMethod(string sid, bool? isEnable)
    {
        Name = "SetColorFilterStatus";
        Sid = sid ?? throw new ArgumentNullException(nameof(sid));
        IsEnable = isEnable ?? throw new ArgumentNullException(nameof(isEnable));
    }


}
/// <summary>
/// Get requests carry only the identifier.
/// </summary>
public class GetColorFilterStatusClientMethod : RunMethodRequest
{
    public string Sid { get; set; }
    public GetColorFilterStatusClientMethod(string sid)
    {
        Name = "GetColorFilterStatus";
        Sid = sid ?? throw new ArgumentNullException(nameof(sid));
    }


}

public class SetNightLightStatusClientMethod : RunMethodRequest
{
    public string Sid { get; set; }
    public bool? IsEnable { get; set; }
    public SetNightLightStatusClientMethod(string sid, bool? isEnable)
    {
        Name = "SetNightLightStatus";
        Sid = sid ?? throw new ArgumentNullException(nameof(sid));
        IsEnable = isEnable ?? throw new ArgumentNullException(nameof(isEnable));
    }


}
public class GetNightLightStatusClientMethod : RunMethodRequest
{
    public string Sid { get; set; }
    public GetNightLightStatusClientMethod(string sid)
    {
        Name = "GetNightLightStatus";
        Sid = sid ?? throw new ArgumentNullException(nameof(sid));
    }


}

/// <summary>
/// InstallIccProfile carries a ProfilePath, while RemoveIccProfile carries a Profile. Code that
/// reads these properties by name must match each class.
/// </summary>
public class InstallIccProfileClientMethod : RunMethodRequest
{
    public string DeviceName { get; set; }
    public string ProfilePath { get; set; }
    public ProductLine? Product { get; set; }
    public InstallIccProfileClientMethod(string deviceName, string profilePath, ProductLine? product)
    {
        Name = "InstallIccProfile";
        DeviceName = deviceName ?? throw new ArgumentNullException(nameof(deviceName));
        ProfilePath = profilePath ?? throw new ArgumentNullException(nameof(profilePath));
        Product = product ?? throw new ArgumentNullException(nameof(product));
    }


}
public class RemoveIccProfileClientMethod : RunMethodRequest
{
    public string DeviceName { get; set; }
    public string Profile { get; set; }
    public ProductLine? Product { get; set; }
    public RemoveIccProfileClientMethod(string deviceName, string profile, ProductLine? product)
    {
        Name = "RemoveIccProfile";
        DeviceName = deviceName ?? throw new ArgumentNullException(nameof(deviceName));
        Profile = profile ?? throw new ArgumentNullException(nameof(profile));
        Product = product ?? throw new ArgumentNullException(nameof(product));
    }


}
/// <summary>
/// The property names here are IsEnabled and DevicePath, not the IsEnable and DeviceName used in
/// other requests.
/// </summary>
public class EnableDeviceProfileClientMethod : RunMethodRequest
{
    public string DevicePath { get; set; }
    public bool? IsEnabled { get; set; }
    public EnableDeviceProfileClientMethod(string devicePath, bool? isEnabled)
    {
        Name = "EnableDeviceProfile";
        DevicePath = devicePath ?? throw new ArgumentNullException(nameof(devicePath));
        IsEnabled = isEnabled ?? throw new ArgumentNullException(nameof(isEnabled));
    }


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
    public bool? IsEnabled { get; set; }
    public ProductLine? Product { get; set; }
    public SetCalibrationManagementStateClientMethod(bool? isEnabled, ProductLine? product)
    {
        Name = "SetCalibrationManagementState";
        IsEnabled = isEnabled ?? throw new ArgumentNullException(nameof(isEnabled));
        Product = product ?? throw new ArgumentNullException(nameof(product));
    }


}

public class UpsertAppointmentClientMethod : RunMethodRequest
{
    public AppointmentScheduleData AppointmentScheduleData { get; set; }
    /// <summary>
    /// This value is required at construction despite the nullable type, so a caller must always
    /// supply some date to build the request.
    /// </summary>
    public DateTimeOffset? LastTriggerDate { get;  set; }
    public ProductLine? Product { get; set; }
    public UpsertAppointmentClientMethod(AppointmentScheduleData appointmentScheduleData, DateTimeOffset? lastTriggerDate, ProductLine? product)
    {
        Name = "UpsertAppointment";
        this.AppointmentScheduleData = appointmentScheduleData ?? throw new ArgumentNullException(nameof(appointmentScheduleData));
        this.LastTriggerDate = lastTriggerDate ?? throw new ArgumentNullException(nameof(lastTriggerDate));
        this.Product = product ?? throw new ArgumentNullException(nameof(product));
    }

}
public class RemoveAppointmentClientMethod : RunMethodRequest
{
    /// <summary>
    /// AppointmentID is the only key given for removal; it must be non-null but can be any string,
    /// including an empty one.
    /// </summary>
    public string AppointmentID { get; set; }
    public ProductLine? Product { get; set; }
    public RemoveAppointmentClientMethod(string appointmentID, ProductLine? product)
    {
        Name = "RemoveAppointment";
        this.AppointmentID = appointmentID ?? throw new ArgumentNullException(nameof(appointmentID));
        this.Product = product ?? throw new ArgumentNullException(nameof(product));
    }


}
public class RestartAppWithAdminClientMethod : RunMethodRequest
{
    public ProductLine? Product { get; set; }
    public RestartAppWithAdminClientMethod(ProductLine? product)
    {
        Name = "RestartAppWithAdmin";
        this.Product = product ?? throw new ArgumentNullException(nameof(product));
    }


}
