/*
 * Provides one process-wide gateway to a pipe server: a PipeClient<string> on the pipe
 * "PelneZaPipe" with JSON formatting, plus a PelneZaClient proxy that sends calls over it. The
 * private constructor checks whether the process runs as Administrator, builds the pipe and
 * attaches its events. Initialize binds the proxy to the pipe and connects. Connect, disconnect
 * and error events publish PelneZaStatus through MessageCenter. The public methods add the current
 * user's SID or a fixed ProductLine and forward to the proxy; several first require a live
 * connection and return false without one.
 */
using H.Formatters;
using H.Pipes;
using H.Pipes.Args;
using ZenviVel.Utilities;
using ZenviVel.Appointment;
using Microsoft.Extensions.Logging;
using ZenviVel.MessageBroker;
using PelneZaContracts.DataType;
using System.Security.Principal;
using PelneZaHelper;

namespace ZenviVel.PelneZa
{
    public sealed class PelneZaHelper
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode creates the instance once in a thread-safe way, on the
        /// first read of Instance.
        /// </summary>
        private static readonly Lazy<PelneZaHelper> lazy = new Lazy<PelneZaHelper>(() => new PelneZaHelper());

        private PipeClient<string> pipeClient;
        private PelneZaClient service;

        public static PelneZaHelper Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        /// <summary>
        /// Null by default; every use is null-conditional, so nothing is logged until a caller
        /// assigns it.
        /// </summary>
        public ILogger logger { get; set; } = null;

        /// <summary>
        /// Until this is set, connection status changes are not published anywhere.
        /// </summary>
        public IProArtMessageCenter MessageCenter { get; set; } = null;

        /// <summary>
        /// Fixed when the singleton is constructed; it does not change if the process's rights
        /// change later.
        /// </summary>
        public bool IsAppHasAdmin { get; private set; } = false;
        //private constructor
        private PelneZaHelper()
        {            
            // The identity is disposed as soon as the role check finishes.
            using (WindowsIdentity identity = System.Security.Principal.WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                IsAppHasAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }

            // The client only reaches a server listening on this exact pipe name.
            pipeClient = new PipeClient<string>(pipeName: "PelneZaPipe", formatter: new NewtonsoftJsonFormatter());

            pipeClient.AutoReconnect = true;
            // Handlers are attached here, before any connect attempt, so the first Connected event
            // is not missed.
            pipeClient.ExceptionOccurred += PipeClient_ExceptionOccurred;
            pipeClient.Connected += PipeClient_Connected;
            pipeClient.Disconnected += PipeClient_Disconnected;

            service = new PelneZaClient();
        }

        public async Task Initialize()
        {
            // Skipping the block while a connect is already in progress or done keeps repeated
            // Initialize calls from starting a second connection.
            if (!pipeClient.IsConnecting && !pipeClient.IsConnected)
            {
                // ConnectAsync is cancelled if the server does not accept within three seconds.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3));
                try
                {
                    // The proxy is bound to the pipe before connecting, so it is ready when the
                    // connection opens.
                    service.Initialize(pipeClient);
                    await pipeClient.ConnectAsync(cts.Token);
                }
                catch (Exception ex)
                {
                    // Failures, including the three-second timeout, are only logged, so Initialize
                    // completes normally and callers must check IsServiceOnline.
                    logger?.LogError(ex, "Connect to server failed.");
                }
            }
        }

        private void PipeClient_Disconnected(object sender, ConnectionEventArgs<string> e)
        {
            MessageCenter?.Publish(this, new PelneZaStatus { IsServiceOnline = false });
        }

        private void PipeClient_Connected(object sender, ConnectionEventArgs<string> e)
        {
            MessageCenter?.Publish(this, new PelneZaStatus { IsServiceOnline = true });
        }

        public bool IsServiceOnline
        {
            // Reads the pipe's live state rather than a cached flag.
            get => pipeClient.IsConnected;
        }

        private void PipeClient_ExceptionOccurred(object sender, ExceptionEventArgs e)
        {
            logger?.LogError(e.Exception, "ProArt Service Client occur exception");
            // Publishes the current connection state, which can still be true if the error did not
            // drop the connection.
            MessageCenter?.Publish(this, new PelneZaStatus { IsServiceOnline = pipeClient.IsConnected });
        }

        /// <summary>
        /// True only when a pipe exists and is connected; otherwise the miss is logged and false
        /// returned.
        /// </summary>
        private bool CheckPipeStatus()
        {
            if (pipeClient != null && pipeClient.IsConnected)
            {
                return true;
            }

            logger?.LogInformation("Pipe is not connected service");

            return false;
        }

        public async Task<bool> SetHDRStatus(string deviceName, bool isEnabled)
        {
            if (!CheckPipeStatus())
            {
                return false;
            }

            return await service.SetHDRStatus(deviceName, isEnabled, ProductLine.ProArt);
        }

        public async Task<bool> GetColorFilterStatus()
        {
            // The SID of the current Windows user; if it is null the call is not sent.
            var sid = WindowsIdentity.GetCurrent()?.User?.Value;
            // A false result therefore also covers a down pipe or a missing SID, not only a
            // disabled filter.
            if (!CheckPipeStatus() || sid is null)
            {
                return false;
            }

            return await service.GetColorFilterStatus(sid);
        }

        public async Task<bool> SetColorFilterStatus(bool isEnabled)
        {
            var sid = WindowsIdentity.GetCurrent()?.User?.Value;
            if (!CheckPipeStatus() || sid is null)
            {
                return false;
            }

            return await service.SetColorFilterStatus(sid, isEnabled);
        }

        public async Task<bool> GetNightLightStatus()
        {
            var sid = WindowsIdentity.GetCurrent()?.User?.Value;
            if (!CheckPipeStatus() || sid is null)
            {
                return false;
            }

            return await service.GetNightLightStatus(sid);
        }

        public async Task<bool> SetNightLightStatus(bool isEnabled)
        {
            var sid = WindowsIdentity.GetCurrent()?.User?.Value;
            if (!CheckPipeStatus() || sid is null)
            {
                return false;
            }

            return await service.SetNightLightStatus(sid, isEnabled);
        }

        /// <summary>
        /// Forwards directly, without the connection check or SID lookup.
        /// </summary>
        public async Task<bool> EnableDeviceProfile(string devicePath, bool? enable)
        {
            return await service.EnableDeviceProfile(devicePath, enable);
        }

        public async Task<bool> GetWscManagementEnabled()
        {
            // Reads the state locally through WcsHelper without the pipe, so this runs
            // synchronously despite the async signature.
            return WcsHelper.GetWscManagementEnabled();
        }

        public async Task<bool> SetWscManagementEnabled(bool isEnabled)
        {
            if (!CheckPipeStatus())
            {
                return false;
            }

            // The management flag is sent as the calibration management state.
            return await service.SetCalibrationManagementState(isEnabled, ProductLine.ProArt);
        }

        public async Task<bool> UpsertAppointment(string exePath, DateTimeOffset lastTriggerDate, AppointmentData appointment)
        {
            // StartDate.Value throws if the appointment has no start date.
            var data = new AppointmentScheduleData
            {
                AppointmentID = appointment.ID,
                ExePath = exePath,
                IsEnabled = appointment.IsEnabled,
                MonthlyRepeat = appointment.MonthlyRepeat,
                WeeklyRepeat = appointment.WeeklyRepeat,
                RepeatPolicy = appointment.Repeat,
                PostoneToNextWorkingDay = appointment.PostoneToNextWorkingDay,
                StartDate = appointment.StartDate.Value,
            };

            // Reminder choices become bit flags ORed into AdditionalReminder: 15 minutes 1, 30
            // minutes 2, one hour 4, two hours 8, one day 16, two days 32. For example, 15 minutes
            // plus one day gives 1 | 16 = 17; if IsAdditionalReminder is false, no bits are added.
            if (appointment.IsAdditionalReminder)
            {
                if (appointment.IsReminderFifteenMinute)
                {
                    data.AdditionalReminder |= 1;
                }

                if (appointment.IsReminderThirtyMinute)
                {
                    data.AdditionalReminder |= 2;
                }

                if (appointment.IsReminderOneHour)
                {
                    data.AdditionalReminder |= 4;
                }

                if (appointment.IsReminderTwoHour)
                {
                    data.AdditionalReminder |= 8;
                }

                if (appointment.IsReminderOneDay)
                {
                    data.AdditionalReminder |= 16;
                }

                if (appointment.IsReminderTwoDay)
                {
                    data.AdditionalReminder |= 32;
                }
            }

            // Sent without a connection check, unlike the status methods above.
            return await service.UpsertAppointment(data, lastTriggerDate, ProductLine.ProArt);
        }

        public async Task<bool> RemoveAppointment(string appointmentId)
        {
            // Removal needs only the ID; the remaining fields are not sent.
            return await service.RemoveAppointment(appointmentId, ProductLine.ProArt);
        }

        public async Task<bool> RestartAppWithAdmin()
        {
            return await service.RestartAppWithAdmin(ProductLine.ProArt);
        }

        public async Task<bool> InstalIccProfile(string deviceName, string iccProfile)
        {
            // The profile string is passed as the profile path of the install request.
            return await service.InstallIccProfile(deviceName, iccProfile, ProductLine.ProArt);
        }
    }
}
