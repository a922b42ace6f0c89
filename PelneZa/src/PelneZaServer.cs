/*
 * Serves display-color requests that arrive as JSON text over a named pipe and answers each one
 * with a JSON result. Initialize attaches a handler that parses every message up to three times:
 * as RpcRequest to check its type, as RunMethodRequest to read the method name, and as the
 * method's own payload type to get its arguments. The handler then calls the matching public
 * method and writes the serialized ReturnMethodResult back on the same connection. Some methods
 * call helper classes in-process, while others start the agent executable in the active user
 * session or through the task scheduler. Those launches pass the shared constant first, then a
 * flag letter and quoted arguments.
 */
using H.IpcGenerators;
using H.Pipes;
using H.Pipes.Args;
using Microsoft.Extensions.Logging;
using PelneZa.AdvancedColorManager;
using PelneZa.Appointment;
using PelneZaContracts;
using PelneZaContracts.DataType;

using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace PelneZa
{
    /// <summary>
    /// Each public method finishes its work synchronously and wraps the outcome in a completed
    /// Task. The one exception is RestartAppWithAdmin, which also leaves background work running
    /// after it returns.
    /// </summary>
    public class PelneZaServer : IPelneZaContract
    {
        /// <summary>
        /// The same constant serves two purposes: it is the HMAC key in VerifyService, and it is
        /// the first command-line argument of every agent launch. Changing it here changes both at
        /// once.
        /// </summary>
        private const string secret = "<SHARED_SECRET>";
        /// <summary>
        /// The window is in seconds and is applied in both directions, because VerifyService
        /// compares the absolute difference.
        /// </summary>
        private const long TIMESTAMP_TOLERANCE = 30;
        /// <summary>
        /// This is a bare file name. Each launch joins it to the install folder returned by
        /// AppInfoHelper.GetInstallPath for the requested product.
        /// </summary>
        internal static readonly string agentBinaryName = "CalibrationServiceHelper.exe";
        private ILogger logger;

        /// <summary>
        /// It is raised only from the dispatcher's catch block, before the failure reply is written
        /// to the pipe.
        /// </summary>
        public event EventHandler<Exception>? ExceptionOccurred;

        public PelneZaServer(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// It always answers true, so a client gets a reply without any helper being touched.
        /// </summary>
        public Task<bool> Ping()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// It completes at once, and the dispatcher writes no reply for it. A client calling Loop
        /// should not wait for an answer.
        /// </summary>
        public Task Loop()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The token must equal the Base64 form of HMAC-SHA256 over the UTF-8 bytes of the
        /// timestamp text, keyed with the shared constant. The hash is taken over the text as sent,
        /// not over the parsed number, so "0100" and "100" need different tokens.
        /// </summary>
        public Task<bool> VerifyService(string timestamp, string token)
        {
            // A timestamp that is not an integer is rejected before any hashing is done.
            if (!long.TryParse(timestamp, out long time))
            {
                return Task.FromResult(false);
            }

            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Because of the absolute value, timestamps slightly in the future also pass. For
            // example, with now = 1000, a timestamp of 970 or 1030 gives diff = 30 and is
            // accepted, while 969 gives 31 and is rejected.
            long diff = Math.Abs(now - time);

            if (diff > TIMESTAMP_TOLERANCE)
            {
                return Task.FromResult(false);
            }

            using HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret));
            byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(timestamp));
            string expectedToken = Convert.ToBase64String(hash);

            // This is an ordinal, case-sensitive string comparison against the Base64 text.
            return Task.FromResult(token == expectedToken);
        }

        /// <summary>
        /// It starts the agent with the -h flag, the quoted device name and "1" or "0". A null
        /// isEnable is sent as "0". The call succeeds only when StartProcessInActiveSession returns
        /// 0.
        /// </summary>
        public Task<bool> SetHDRStatus(string deviceName, bool? isEnable, ProductLine? product)
        {
            logger.LogInformation("SetHDRStatus\nDeviceName:{Device}\nEnabled:{IsEnable}\nProduct:{ProductLine}", deviceName, isEnable, product);
            string hdrStatus = isEnable == true ? "1" : "0";
            // The device name is quoted so that spaces or quotes in it stay a single argument for
            // the agent.
            int result = SessionHelper.StartProcessInActiveSession(Path.Combine(AppInfoHelper.GetInstallPath(product), agentBinaryName), $"{secret} -h {QuoteArgument(deviceName)} {hdrStatus}", logger);

            return Task.FromResult(result == 0);
        }

        /// <summary>
        /// This runs in-process through WcsHelper rather than through the agent. A null isEnabled
        /// is treated as false.
        /// </summary>
        public Task<bool> EnableDeviceProfile(string devicePath, bool? isEnabled)
        {
            logger.LogInformation("EnableDeviceProfile: {DevicePath}, {IsEnabled}", devicePath, isEnabled);
            var result = WcsHelper.SetDeviceProfile(devicePath, isEnabled ?? false, logger);
            return Task.FromResult(result);
        }

        /// <summary>
        /// A null isEnable returns false without calling the helper. Helper exceptions are logged
        /// and also reported as false, so the caller sees the same result for both cases.
        /// </summary>
        public Task<bool> SetColorFilterStatus(string sid, bool? isEnable)
        {
            if (isEnable == null)
            {
                return Task.FromResult(false);
            }
            try
            {
                bool result = ColorFilterHelper.SetColorFilterStatus(sid, (bool)isEnable);
                return Task.FromResult(result);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "SetColorFilterStatus failed");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// A false result means either that the filter is off or that the read threw. The exception
        /// is only visible in the log.
        /// </summary>
        public Task<bool> GetColorFilterStatus(string sid)
        {
            try
            {
                bool result = ColorFilterHelper.GetColorFilterStatus(sid);
                return Task.FromResult(result);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "GetColorFilterStatus failed");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// It behaves like SetColorFilterStatus. The null check sits inside the try block, but it
        /// returns false in the same way.
        /// </summary>
        public Task<bool> SetNightLightStatus(string sid, bool? isEnable)
        {
            try
            {
                if (isEnable == null)
                {
                    return Task.FromResult(false);
                }
                bool result = NightLightHelper.SetNightStatus(sid, (bool)isEnable);
                return Task.FromResult(result);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "SetNightLightStatus failed");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// As with GetColorFilterStatus, false covers both the light being off and a failed read.
        /// </summary>
        public Task<bool> GetNightLightStatus(string sid)
        {
            try
            {
                bool result = NightLightHelper.GetNightStatus(sid);
                return Task.FromResult(result);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "GetNightLightStatus failed");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// It starts the agent with the -i flag, followed by the quoted device name and the quoted
        /// profile path as two separate arguments.
        /// </summary>
        public Task<bool> InstallIccProfile(string deviceName, string profilePath, ProductLine? product)
        {
            logger.LogInformation("InstallIccProfile\nDeviceName:{Device}\nProfile:{ProfilePath}\nProduct:{ProductLine}", deviceName, profilePath, product);
            // The initial 0 is always overwritten by the launch result on the next line.
            int result = 0;
            result = SessionHelper.StartProcessInActiveSession(Path.Combine(AppInfoHelper.GetInstallPath(product), agentBinaryName), $"{secret} -i {QuoteArgument(deviceName)} {QuoteArgument(profilePath)}", logger);
            return Task.FromResult(result == 0);
        }

        /// <summary>
        /// It mirrors InstallIccProfile but uses the -u flag and passes the profile argument in the
        /// same quoted position.
        /// </summary>
        public Task<bool> RemoveIccProfile(string deviceName, string profile, ProductLine? product)
        {
            logger.LogInformation("RemoveIccProfile\nDeviceName:{Device}\nProfile:{Profile}\nProduct:{ProductLine}", deviceName, profile, product);
            int result = 0;
            result = SessionHelper.StartProcessInActiveSession(Path.Combine(AppInfoHelper.GetInstallPath(product), agentBinaryName), $"{secret} -u {QuoteArgument(deviceName)} {QuoteArgument(profile)}", logger);
            return Task.FromResult(result == 0);
        }

        /// <summary>
        /// There is no try block here, so any exception from WcsHelper reaches the dispatcher's
        /// catch block and is answered as a failure carrying the exception message.
        /// </summary>
        public Task<bool> GetCalibrationManagementState()
        {
            bool result = WcsHelper.GetWscManagementEnabled();
            return Task.FromResult(result);
        }

        /// <summary>
        /// Unlike the other agent calls, this one goes through TaskSchedulerHelper instead of
        /// SessionHelper. It passes the constant, "-w" and "1" or "0" as a single string, and a
        /// null isEnabled becomes "0".
        /// </summary>
        public Task<bool> SetCalibrationManagementState(bool? isEnabled, ProductLine? product)
        {
            logger.LogInformation("SetCalibrationManagementState\nEnable:{IsEnable}\nProduct:{ProductLine}", isEnabled, product);
            int result = 0;
            string enabled = isEnabled == true ? "1" : "0";
            result = TaskSchedulerHelper.ExecuteAgentViaTaskManager(secret + " -w " + enabled, product.Value, logger);
            return Task.FromResult(result == 0);
        }

        /// <summary>
        /// A null product returns false before anything is scheduled. A missing last trigger date
        /// is replaced with the current time before the call to AppointmentServiceHelper.
        /// </summary>
        public Task<bool> UpsertAppointment(AppointmentScheduleData appointmentScheduleData, DateTimeOffset? lastTriggerDate, ProductLine? product)
        {
            if (product == null)
            {
                return Task.FromResult(false);
            }
            
            if (lastTriggerDate == null)
            {
                // DateTimeOffset.Now carries the machine's local offset, not UTC.
                lastTriggerDate = DateTimeOffset.Now;
            }

            bool result = AppointmentServiceHelper.UpsertAppointment(appointmentScheduleData, (DateTimeOffset)lastTriggerDate, (ProductLine)product, logger);

            return Task.FromResult(result);
        }

        /// <summary>
        /// A null product returns false without touching the appointment store. Otherwise the ID is
        /// passed through unchanged.
        /// </summary>
        public Task<bool> RemoveAppointment(string appointmentID, ProductLine? product)
        {
            if (product == null)
            {
                return Task.FromResult(false);
            }
            bool result = AppointmentServiceHelper.RemoveAppointment(appointmentID, (ProductLine)product, logger);
            return Task.FromResult(result);
        }

        /// <summary>
        /// It returns true as soon as the background wait is queued, so the reply does not report
        /// whether the relaunch happened. The background task checks every 500 ms for a running
        /// process named after the app, for up to 20 seconds. If the process disappears, it starts
        /// the agent with -r.
        /// </summary>
        public Task<bool> RestartAppWithAdmin(ProductLine? product)
        {
            var startTime = DateTimeOffset.Now;
            bool isAppAlive = true;
            bool isTimeout = false;
            var timeout = TimeSpan.FromSeconds(20);
            if (product == null)
            {
                // A null product is the only case that returns false, and no background work is
                // started for it.
                logger?.LogError("Product is null");
                return Task.FromResult(false);
            }
            // The task is not awaited. Exceptions thrown inside it never reach the dispatcher's
            // catch block or ExceptionOccurred.
            Task.Run(() =>
            {
                logger?.LogInformation("Wait for {App} stop", AppInfoHelper.GetAppName(product));
                do
                {
                    string processPath = AppInfoHelper.GetAppName(product);
                    // GetProcessesByName matches on names without an extension, so the extension
                    // is stripped from the app name first.
                    Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processPath));
                    if (processes.Length == 0)
                    {
                        isAppAlive = false;
                    }

                    // The timeout is checked after the process check. If the app exits in the same
                    // pass that reaches 20 seconds, isAppAlive is already false and the relaunch
                    // still runs.
                    if (DateTimeOffset.Now - startTime > timeout)
                    {
                        isTimeout = true;
                    }

                    // This blocks a thread-pool thread for each 500 ms step. An exit at 3.2 s is
                    // therefore seen on the next check, at about 3.5 s.
                    Task.Delay(500).Wait();
                } while (isAppAlive && !isTimeout);

                logger?.LogInformation("{App} is stopped.", AppInfoHelper.GetAppName(product));
                if (!isAppAlive)
                {
                    string agentPath = Path.Combine(AppInfoHelper.GetInstallPath(product), agentBinaryName);
                    // The product enum is passed as its numeric value, so the agent receives a
                    // number rather than a name.
                    SessionHelper.StartProcessInActiveSession(agentPath, $"{secret} -r {(int)product}", logger);
                }
                else
                {
                    logger?.LogError("Wait process close timeout");
                }
            }); ;
            
            // Here true only means the wait was started, not that the app was relaunched.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Handlers receive this server as the sender. With no subscribers, the null-conditional
        /// call does nothing.
        /// </summary>
        private void OnExceptionOccurred(Exception exception)
        {
            ExceptionOccurred?.Invoke(this, exception);
        }

        /// <summary>
        /// It subscribes one async handler per call, so calling it twice on the same connection
        /// would dispatch and answer every message twice. Replies are written on the same
        /// connection the request came from.
        /// </summary>
        public void Initialize(IPipeConnection<string> connection)
        {
            // A null connection throws at once, before any subscription is made.
            connection = connection ?? throw new ArgumentNullException(nameof(connection));
            connection.MessageReceived += async (_, args) =>
            {
                try
                {
                    // A null message is turned into an exception, which sends a failure reply
                    // through the catch block.
                    var text = args.Message ?? throw new InvalidOperationException("Message is null.");

                    // The same text is parsed repeatedly into more specific types. The envelope
                    // fields and the method arguments must therefore sit together in one JSON
                    // object.
                    var request = Deserialize<RpcRequest>(text);
                    // Messages of any other request type are ignored, and no reply is written for
                    // them.
                    if (request.Type == RpcRequestType.RunMethod)
                    {
                        var runMethodRequest = Deserialize<RunMethodRequest>(text);
                        // A name that matches no case falls through without any reply. A client
                        // waiting for one would not receive it.
                        switch (runMethodRequest.Name)
                        {
                            case "Ping":
                                // Parsing the payload type throws if the JSON is the literal null,
                                // and that turns into a failure reply.
                                var pingServerMethod = Deserialize<PingServerMethod>(text);
                                bool resultPing = await Ping();

                                var methodResultPing = ReturnMethodResultFactory.Create(resultPing);
                                var methodResultTextPing = Serialize(methodResultPing);
                                // ConfigureAwait(false) lets the write continue on any thread,
                                // since the handler needs no particular context.
                                await connection.WriteAsync(methodResultTextPing).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            // Loop is the only case that writes nothing back on success.
                            case "Loop":
                                var loopServerMethod = Deserialize<LoopServerMethod>(text);
                                await Loop();
                                break;
                            case "VerifyService":
                                var verifyServiceServerMethod = Deserialize<VerifyServiceServerMethod>(text);
                                // The named arguments map each payload property onto the parameter
                                // of the same role.
                                bool resultVerifyService = await VerifyService(
                                    timestamp: verifyServiceServerMethod.Timestamp,
                                    token: verifyServiceServerMethod.Token);

                                var methodResultVerifyService = ReturnMethodResultFactory.Create(resultVerifyService);
                                var methodResultTextVerifyService = Serialize(methodResultVerifyService);
                                await connection.WriteAsync(methodResultTextVerifyService).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "SetHDRStatus":
                                var setHDRStatusServerMethod = Deserialize<SetHDRStatusServerMethod>(text);
                                bool resultSetHDRStatus = await SetHDRStatus(
                                    deviceName: setHDRStatusServerMethod.DeviceName,
                                    isEnable: setHDRStatusServerMethod.IsEnable,
                                    product: setHDRStatusServerMethod.Product);

                                var methodResultSetHDRStatus = ReturnMethodResultFactory.Create(resultSetHDRStatus);
                                var methodResultTextSetHDRStatus = Serialize(methodResultSetHDRStatus);
                                await connection.WriteAsync(methodResultTextSetHDRStatus).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "SetColorFilterStatus":
                                var setColorFilterStatusServerMethod = Deserialize<SetColorFilterStatusServerMethod>(text);
                                bool resultSetColorFilterStatus = await SetColorFilterStatus(
                                    sid: setColorFilterStatusServerMethod.Sid,
                                    isEnable: setColorFilterStatusServerMethod.IsEnable);

                                var methodResultSetColorFilterStatus = ReturnMethodResultFactory.Create(resultSetColorFilterStatus);
                                var methodResultTextSetColorFilterStatus = Serialize(methodResultSetColorFilterStatus);
                                await connection.WriteAsync(methodResultTextSetColorFilterStatus).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "GetColorFilterStatus":
                                var getColorFilterStatusServerMethod = Deserialize<GetColorFilterStatusServerMethod>(text);
                                bool resultGetColorFilterStatus = await GetColorFilterStatus(
                                    sid: getColorFilterStatusServerMethod.Sid);

                                var methodResultGetColorFilterStatus = ReturnMethodResultFactory.Create(resultGetColorFilterStatus);
                                var methodResultTextGetColorFilterStatus = Serialize(methodResultGetColorFilterStatus);
                                await connection.WriteAsync(methodResultTextGetColorFilterStatus).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "SetNightLightStatus":
                                var setNightLightStatusServerMethod = Deserialize<SetNightLightStatusServerMethod>(text);
                                bool resultSetNightLightStatus = await SetNightLightStatus(
                                    sid: setNightLightStatusServerMethod.Sid,
                                    isEnable: setNightLightStatusServerMethod.IsEnable);

                                var methodResultSetNightLightStatus = ReturnMethodResultFactory.Create(resultSetNightLightStatus);
                                var methodResultTextSetNightLightStatus = Serialize(methodResultSetNightLightStatus);
                                await connection.WriteAsync(methodResultTextSetNightLightStatus).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "GetNightLightStatus":
                                var getNightLightStatusServerMethod = Deserialize<GetNightLightStatusServerMethod>(text);
                                bool resultGetNightLightStatus = await GetNightLightStatus(
                                    sid: getNightLightStatusServerMethod.Sid);

                                var methodResultGetNightLightStatus = ReturnMethodResultFactory.Create(resultGetNightLightStatus);
                                var methodResultTextGetNightLightStatus = Serialize(methodResultGetNightLightStatus);
                                await connection.WriteAsync(methodResultTextGetNightLightStatus).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "InstallIccProfile":
                                var installIccProfileServerMethod = Deserialize<InstallIccProfileServerMethod>(text);
                                bool resultInstallIccProfile = await InstallIccProfile(
                                    deviceName: installIccProfileServerMethod.DeviceName,
                                    profilePath: installIccProfileServerMethod.ProfilePath,
                                    product: installIccProfileServerMethod.Product);

                                var methodResultInstallIccProfile = ReturnMethodResultFactory.Create(resultInstallIccProfile);
                                var methodResultTextInstallIccProfile = Serialize(methodResultInstallIccProfile);
                                await connection.WriteAsync(methodResultTextInstallIccProfile).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "RemoveIccProfile":
                                var removeIccProfileServerMethod = Deserialize<RemoveIccProfileServerMethod>(text);
                                bool resultRemoveIccProfile = await RemoveIccProfile(
                                    deviceName: removeIccProfileServerMethod.DeviceName,
                                    profile: removeIccProfileServerMethod.Profile,
                                    product: removeIccProfileServerMethod.Product);

                                var methodResultRemoveIccProfile = ReturnMethodResultFactory.Create(resultRemoveIccProfile);
                                var methodResultTextRemoveIccProfile = Serialize(methodResultRemoveIccProfile);
                                await connection.WriteAsync(methodResultTextRemoveIccProfile).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "EnableDeviceProfile":
                                var enableDeviceProfileServerMethod = Deserialize<EnableDeviceProfileServerMethod>(text);
                                bool resultEnableDeviceProfile = await EnableDeviceProfile(
                                    devicePath: enableDeviceProfileServerMethod.DevicePath,
                                    isEnabled: enableDeviceProfileServerMethod.IsEnabled);

                                var methodResultEnableDeviceProfile = ReturnMethodResultFactory.Create(resultEnableDeviceProfile);
                                var methodResultTextEnableDeviceProfile = Serialize(methodResultEnableDeviceProfile);
                                await connection.WriteAsync(methodResultTextEnableDeviceProfile).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "GetCalibrationManagementState":
                                var getCalibrationManagementStateServerMethod = Deserialize<GetCalibrationManagementStateServerMethod>(text);
                                // The payload is parsed even though this method takes no
                                // arguments, so a malformed message still fails here.
                                bool resultGetCalibrationManagementState = await GetCalibrationManagementState();

                                var methodResultGetCalibrationManagementState = ReturnMethodResultFactory.Create(resultGetCalibrationManagementState);
                                var methodResultTextGetCalibrationManagementState = Serialize(methodResultGetCalibrationManagementState);
                                await connection.WriteAsync(methodResultTextGetCalibrationManagementState).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "SetCalibrationManagementState":
                                var setCalibrationManagementStateServerMethod = Deserialize<SetCalibrationManagementStateServerMethod>(text);
                                bool resultSetCalibrationManagementState = await SetCalibrationManagementState(
                                    isEnabled: setCalibrationManagementStateServerMethod.IsEnabled,
                                    product: setCalibrationManagementStateServerMethod.Product);

                                var methodResultSetCalibrationManagementState = ReturnMethodResultFactory.Create(resultSetCalibrationManagementState);
                                var methodResultTextSetCalibrationManagementState = Serialize(methodResultSetCalibrationManagementState);
                                await connection.WriteAsync(methodResultTextSetCalibrationManagementState).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "UpsertAppointment":
                                var upsertAppointmentServerMethod = Deserialize<UpsertAppointmentServerMethod>(text);
                                bool resultUpsertAppointment = await UpsertAppointment(
                                    appointmentScheduleData: upsertAppointmentServerMethod.AppointmentScheduleData,
                                    lastTriggerDate: upsertAppointmentServerMethod.LastTriggerDate,
                                    product: upsertAppointmentServerMethod.Product);

                                var methodResultUpsertAppointment = ReturnMethodResultFactory.Create(resultUpsertAppointment);
                                var methodResultTextUpsertAppointment = Serialize(methodResultUpsertAppointment);
                                await connection.WriteAsync(methodResultTextUpsertAppointment).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "RemoveAppointment":
                                var removeAppointmentServerMethod = Deserialize<RemoveAppointmentServerMethod>(text);
                                bool resultRemoveAppointment = await RemoveAppointment(
                                    appointmentID: removeAppointmentServerMethod.AppointmentID,
                                    product: removeAppointmentServerMethod.Product);

                                var methodResultRemoveAppointment = ReturnMethodResultFactory.Create(resultRemoveAppointment);
                                var methodResultTextRemoveAppointment = Serialize(methodResultRemoveAppointment);
                                await connection.WriteAsync(methodResultTextRemoveAppointment).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                            case "RestartAppWithAdmin":
                                var restartAppWithAdminServerMethod = Deserialize<RestartAppWithAdminServerMethod>(text);
                                // The reply goes out as soon as the wait has been queued, usually
                                // before the app has stopped.
                                bool resultRestartAppWithAdmin = await RestartAppWithAdmin(product: restartAppWithAdminServerMethod.Product);

                                var methodResultRestartAppWithAdmin = ReturnMethodResultFactory.Create(resultRestartAppWithAdmin);
                                var methodResultTextRestartAppWithAdmin = Serialize(methodResultRestartAppWithAdmin);
                                await connection.WriteAsync(methodResultTextRestartAppWithAdmin).ConfigureAwait(continueOnCapturedContext: false);
                                break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The event is raised before the reply is written, so subscribers see the
                    // error first.
                    OnExceptionOccurred(exception);
                    // The failure reply carries false and the exception message. A client can tell
                    // it apart from a normal false only by that message.
                    var methodResultException = new ReturnMethodResultRequest(false, exception.Message);
                    var methodResultTextException = Serialize(methodResultException);
                    await connection.WriteAsync(methodResultTextException).ConfigureAwait(continueOnCapturedContext: false);
                }
            };
        }

        /// <summary>
        /// This uses the default JsonSerializer options, so property names must match exactly,
        /// including case. A JSON null gives an ArgumentException that quotes the full text.
        /// </summary>
        private static T Deserialize<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json) ??
                throw new ArgumentException($"Returned null when trying to deserialize to {typeof(T)}.\n    json:\n    {json}");
        }

        /// <summary>
        /// This also uses the default options, so the replies use the same exact property names
        /// that Deserialize expects.
        /// </summary>
        private static string Serialize<T>(T obj)
        {
            return JsonSerializer.Serialize(obj);
        }

        /// <summary>
        /// It quotes a value using the Windows command-line convention, so the agent receives it
        /// back as one argument. Backslashes that precede a quote are doubled and the quote is
        /// escaped, and trailing backslashes are doubled before the closing quote. Null or empty
        /// input gives "" so that the positions of later arguments do not shift.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "\"\"";
            }
            // Each run of backslashes before a quote is doubled, then a backslash and the quote
            // are added. For example, a"b becomes a\"b, and x\"y becomes x\\\"y.
            string escaped = Regex.Replace(value, @"(\\*)""", "$1$1\\\"");
            // Trailing backslashes are doubled so that the closing quote added next is not
            // escaped. For example, C:\dir\ becomes "C:\dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }
    }
}
