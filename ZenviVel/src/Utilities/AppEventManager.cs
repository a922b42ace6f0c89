using Serilog;
using System.Reflection;
using System.Threading.Tasks;
using ZenviVel.Appointment;
using ZenviVel.CalibrationTarget;
using ZenviVel.Calibrator;
using ZenviVel.Models;
using ZenviVel.UserCenter;

namespace ZenviVel.Utilities;

/// <summary>
/// Builds app usage and error events and sends them to the account service of the stored account
/// region. Sending does not wait: a failed call is only logged.
/// </summary>
public class AppEventManager
{
    /// <summary>
    /// Lazy creation is thread-safe by default, so only one instance exists even if several threads
    /// reach Instance first.
    /// </summary>
    private static readonly Lazy<AppEventManager> lazy = new Lazy<AppEventManager>(() => new AppEventManager());
    public static AppEventManager Instance { get { return lazy.Value; } }

    private readonly string _appName = Assembly.GetExecutingAssembly().GetName().Name ?? string.Empty;
    private readonly string _appVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString(3) ?? string.Empty;

    /// <summary>
    /// The display being calibrated; its model name is the first label of the calibration events.
    /// </summary>
    public IDisplayModel CurrentModel { get; set; }

    private AppEventManager() { }

    public void SendAppStartEvent()
    {
        Send(CreateEvent("usage", "app_start"));
    }

    public void SendLastCalibrationEvent(int weeks)
    {
        // With no CurrentModel, label_1 is sent as null.
        Send(CreateEvent("usage", "last_calibration", weeks, CurrentModel?.ModelName));
    }

    public void SendAppointmentUsageEvent(AppointmentData appointment)
    {
        // The labels are the model name, then the repeat and source as their ToString text.
        Send(CreateEvent("usage", "appointment", null, appointment.ModelName, appointment.Repeat.ToString(), appointment.Source.ToString()));
    }

    public void SendCalibrateSensorEvent(CalibratorConnectParameter calibratorParameter)
    {
        Send(CreateEvent("usage", "calibrate_sensor", null, CurrentModel?.ModelName, calibratorParameter.InstrumentType.GetCalibratorName(), calibratorParameter.Profile?.ProfileName));
    }

    public void SendPresetModeCalibrateEvent(int presetMode)
    {
        // A preset number missing from the dictionary is sent as its digits, e.g. 7 as "7".
        Send(CreateEvent("usage", "preset_mode_calibrate", null, CurrentModel?.ModelName,
            PresetModeHelper.PresetModeDict.TryGetValue(presetMode, out var presetModeName) ? presetModeName : presetMode.ToString()));
    }

    public void SendUserModeCalibrateEvent(UserModeTarget target)
    {
        Send(CreateEvent("usage", "user_mode_calibrate", null, CurrentModel?.ModelName,
            target.IsCustomizedGamut ? "Customized" : target.TargetGamut.ToString(), target.EOTFText));
    }

    public void SendErrorEvent(int errorCode, string mode)
    {
        Send(CreateEvent("error", "calibration_error", errorCode, CurrentModel?.ModelName, mode));
    }

    private AppEvent CreateEvent(string type, string name, int? count = null, string label1 = null, string label2 = null, string label3 = null)
    {
        // The timestamp is taken in UTC when the event is built, not when it is sent; T and Z are
        // literal characters in the format.
        return new AppEvent
        {
            app_name = _appName,
            app_version = _appVersion,
            type = type,
            name = name,
            count = count,
            label_1 = label1,
            label_2 = label2,
            label_3 = label3,
            datetime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ")
        };
    }

    private void Send(AppEvent appEvent)
    {
        // The task is discarded so callers return at once. PostAsync catches every exception, so
        // nothing goes unobserved, and events may arrive in a different order than they were sent.
        _ = PostAsync(appEvent);
    }

    private static async Task PostAsync(AppEvent appEvent)
    {
        try
        {
            // The region is read at send time, so a region change applies to the next event.
            await AccountHelper.CallAsync(AppConfigHelper.AccountRegion, "app_event", appEvent);
        }
        catch (Exception ex)
        {
            Log.Logger.Error(ex, "Send app event {Name} failed", appEvent.name);
        }
    }
}
