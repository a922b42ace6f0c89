using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZenviVel.Appointment;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ProArtAgentApp.AIOTDevice.APIORM;
using ZenviVel.ProArtAgentApp.AIOTDevice.Message;
using ZenviVel.ZenviVelCore;

namespace ZenviVel.ProArtAgentApp.AIOTDevice
{
    /// <summary>
    /// The cloud link of one monitor, addressed by its serial number (RegisterId) under
    /// devices/{RegisterId}/ of the colour manager service. Messages go up as AbstractMessage
    /// JSON; the device twin brings down the bind state, locks and cloud appointments, and this
    /// device reports its OSD modes and USB state back. While connected, a long poll on
    /// messages receives the cloud's requests.
    /// </summary>
    public class IotDevice
    {
        private static readonly string CloudServiceUrl = "https://colormanager.example/api/";
        // One client for every device, so the connections are pooled.
        private static readonly HttpClient _httpClient = new HttpClient { BaseAddress = new Uri(CloudServiceUrl) };
        private const int BalloonTimeout = 10000;

        private readonly IProArtMessageCenter _messageCenter;
        /// <summary>
        /// Source of the messages this device publishes.
        /// </summary>
        private readonly object _sender;
        private readonly ILogger _logger;
        private bool _isUsbConnected;
        private CancellationTokenSource _receiveCancellation;

        /// <summary>
        /// Gives the signed-in user's id and token and shows the tray balloons.
        /// </summary>
        public IAgentManager TaskBarInterface { get; set; }
        public string ModelName { get; }
        public string RegisterId { get; }
        /// <summary>
        /// True while Connect runs, so a retry does not start a second connection.
        /// </summary>
        public bool IsIOTInitial { get; private set; } = false;
        public bool IsDeviceConnected { get; private set; } = false;

        public IotDevice(string modelName, string serialNumber, IProArtMessageCenter messageCenter, object sender, ILogger logger, bool isUsbConnected)
        {
            ModelName = modelName;
            RegisterId = serialNumber;
            _messageCenter = messageCenter;
            _sender = sender;
            _logger = logger;
            _isUsbConnected = isUsbConnected;
        }

        /// <summary>
        /// Opens the device session as the signed-in user and starts receiving. A failure is
        /// thrown to the caller, whose retry timer tries again.
        /// </summary>
        public async Task Connect()
        {
            IsIOTInitial = true;
            try
            {
                string body = JsonConvert.SerializeObject(new { model = ModelName, user = TaskBarInterface.CusId });
                using (HttpResponseMessage response = await _httpClient.SendAsync(CreateRequest(HttpMethod.Post, "connect", body)))
                {
                    response.EnsureSuccessStatusCode();
                }
                IsDeviceConnected = true;
                _receiveCancellation = new CancellationTokenSource();
                _ = ReceiveMessagesAsync(_receiveCancellation.Token);
                _logger.LogInformation("[{Device}] Connected", RegisterId);
            }
            finally
            {
                IsIOTInitial = false;
            }
        }

        /// <summary>
        /// Reports the device offline, then stops receiving.
        /// </summary>
        public async Task Disconnect()
        {
            await SendOnlineMessagesAsync(false);
            _receiveCancellation?.Cancel();
            IsDeviceConnected = false;
            _logger.LogInformation("[{Device}] Disconnected", RegisterId);
        }

        public async Task SendOnlineMessagesAsync(bool online)
        {
            if (!IsDeviceConnected)
                return;
            try
            {
                await SendMessageAsync(new MessageOnlineStatus(online, ModelName, TaskBarInterface.CusId, TaskBarInterface.Token));
            }
            catch (Exception ex)
            {
                LogError(ex, "Send online status");
            }
        }

        /// <summary>
        /// The monitor connected over USB is brought online again and its state is reported.
        /// </summary>
        public async Task SetUsbConnectionAsync(bool connected)
        {
            _isUsbConnected = connected;
            if (connected)
                await SendOnlineMessagesAsync(true);
            try
            {
                await ReportPropertiesAsync(new JObject { ["usbConnection"] = connected });
            }
            catch (Exception ex)
            {
                LogError(ex, "Report USB connection");
            }
        }

        /// <summary>
        /// Takes the desired properties into this monitor's settings and cloud appointments,
        /// reports the device state back and publishes DeviceTwinsUpdate for the pages.
        /// </summary>
        public async Task SyncDeviceTwin()
        {
            if (!IsDeviceConnected)
                return;
            try
            {
                string json;
                using (HttpResponseMessage response = await _httpClient.SendAsync(CreateRequest(HttpMethod.Get, "twin")))
                {
                    response.EnsureSuccessStatusCode();
                    json = await response.Content.ReadAsStringAsync();
                }
                JObject desired = JObject.Parse(json)["desired"] as JObject ?? new JObject();
                _logger.LogDebug("[{Device}] Desired properties: {Desired}", RegisterId, desired.ToString(Formatting.None));

                DisplayConfigSetting setting = DisplayConfigSetting.GetMonitorSetting(ModelName, RegisterId, _logger);
                setting.BindState = desired.Value<int>("bindState");
                setting.Owner = desired.Value<string>("owner") ?? string.Empty;
                setting.TaskLock = desired.Value<bool>("taskLock");
                setting.OSDProfileLock = desired.Value<bool>("osdProfileLock");
                setting.SaveMonitorModel(_logger);
                // While the cloud holds the task lock, the local appointments do not run.
                AppointmentHelper.EnableAllLocalAppointment(ModelName, RegisterId, !setting.TaskLock);

                List<CloudAppointmentData> appointments = desired["appointments"]?.ToObject<List<CloudAppointmentData>>() ?? new List<CloudAppointmentData>();
                List<CloudAppointmentHeader> accepted = new List<CloudAppointmentHeader>();
                foreach (var appointment in appointments)
                {
                    if (await AppointmentHelper.AddModifyCloudAppointment(ModelName, RegisterId, appointment))
                        accepted.Add(new CloudAppointmentHeader { appoId = appointment.appoId, appoTag = appointment.appoTag });
                    else
                        _logger.LogError("[{Device}] Cloud appointment {Id} not saved", RegisterId, appointment.appoId);
                }
                // Cloud appointments of this monitor that the twin no longer lists are removed.
                foreach (var removed in AppointmentHelper.GetAllCloudAppointments(_logger)
                             .Where(a => a.SerialNumber.Equals(RegisterId) && !appointments.Any(c => c.appoId.Equals(a.ID))))
                {
                    await AppointmentHelper.RemoveCloudAppointment(removed.ID);
                }

                await ReportPropertiesAsync(new JObject
                {
                    ["usbConnection"] = _isUsbConnected,
                    ["osdModes"] = JToken.FromObject(OsdModeData.LoadModeFromSettings(ModelName, RegisterId)),
                    ["appointments"] = JToken.FromObject(new MessageResponseContent(accepted, 200, "completed", desired["$version"]))
                });

                PublishTwinsUpdate();
            }
            catch (Exception ex)
            {
                LogError(ex, "Sync device twin");
            }
        }

        public async Task SendTaskUpdateMessagesAsync(TaskUpdateData data)
        {
            try
            {
                await SendMessageAsync(new MessageTaskUpdate(data));
            }
            catch (Exception ex)
            {
                ShowError(ex, "Send task update");
            }
        }

        /// <summary>
        /// Uploads every file in the task's upload folder.
        /// </summary>
        public async Task FileUpload(string taskId, string path)
        {
            try
            {
                foreach (string file in Directory.GetFiles(path))
                {
                    using (FileStream stream = File.OpenRead(file))
                    {
                        string fileName = Path.GetFileName(file);
                        HttpRequestMessage request = CreateRequest(HttpMethod.Put, $"tasks/{Uri.EscapeDataString(taskId)}/files/{Uri.EscapeDataString(fileName)}");
                        request.Content = new StreamContent(stream);
                        using (HttpResponseMessage response = await _httpClient.SendAsync(request))
                        {
                            response.EnsureSuccessStatusCode();
                        }
                        _logger.LogInformation("[{Device}] Uploaded {File} for task {Task}", RegisterId, fileName, taskId);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex, "Upload task files");
            }
        }

        /// <summary>
        /// Sends a bind action with the user's token. httpResponse is the HTTP status (204 on
        /// success, 0 when no answer came); message and handleCode come from the answer's body.
        /// </summary>
        public async Task<ColorManagerHttpResponse> BindActionAsync(BindActionData data)
        {
            data.token = TaskBarInterface.Token;
            try
            {
                using (HttpResponseMessage response = await _httpClient.SendAsync(CreateRequest(HttpMethod.Post, "bind", JsonConvert.SerializeObject(data))))
                {
                    string body = await response.Content.ReadAsStringAsync();
                    ColorManagerHttpResponse result = (string.IsNullOrEmpty(body) ? null : JsonConvert.DeserializeObject<ColorManagerHttpResponse>(body)) ?? new ColorManagerHttpResponse();
                    result.httpResponse = (int)response.StatusCode;
                    return result;
                }
            }
            catch (Exception ex)
            {
                return new ColorManagerHttpResponse { httpResponse = 0, message = LogError(ex, "Bind action") };
            }
        }

        /// <summary>
        /// Asks the managing account to unlock the task and/or OSD profile functions; a null flag
        /// is not asked for. The timestamp is the one saved with the request in the settings.
        /// </summary>
        public async Task RequestUnlock(bool? unlockOsdProfile, bool? unlockTask, long timestamp)
        {
            try
            {
                await ReportPropertiesAsync(new JObject
                {
                    ["requestUnlock"] = new JObject { ["osdProfile"] = unlockOsdProfile, ["task"] = unlockTask, ["timestamp"] = timestamp }
                });
            }
            catch (Exception ex)
            {
                ShowError(ex, "Request unlock");
            }
        }

        /// <summary>
        /// Long-polls the cloud's messages until cancelled. An error ends the loop and marks the
        /// device disconnected, so the next login retry connects it again.
        /// </summary>
        private async Task ReceiveMessagesAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    string json;
                    using (HttpResponseMessage response = await _httpClient.SendAsync(CreateRequest(HttpMethod.Get, "messages"), cancellationToken))
                    {
                        // No content: the poll ended without a message.
                        if (response.StatusCode == HttpStatusCode.NoContent)
                            continue;
                        response.EnsureSuccessStatusCode();
                        json = await response.Content.ReadAsStringAsync(cancellationToken);
                    }
                    await HandleCloudMessageAsync(JObject.Parse(json));
                }
                catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                catch (Exception ex)
                {
                    LogError(ex, "Receive messages");
                    IsDeviceConnected = false;
                    return;
                }
            }
        }

        private async Task HandleCloudMessageAsync(JObject message)
        {
            string action = message.Value<string>("action");
            _logger.LogInformation("[{Device}] Received {Action}", RegisterId, action);
            switch (action)
            {
                case "twinUpdate":
                    await SyncDeviceTwin();
                    break;
                case "osdApply":
                    OsdApplyResponse result = await ApplyOsdSettingsAsync(message.ToObject<OsdApplyRequestData>());
                    await SendMessageAsync(new MessageOsdApplyResponse(result));
                    TaskBarInterface?.ShowBalloon(Resource.string_osd_setting_notification,
                        result.result == 0 ? Resource.string_apply_osd_setting_success : Resource.string_apply_osd_setting_failed, BalloonTimeout);
                    await SyncDeviceTwin();
                    break;
                default:
                    _logger.LogWarning("[{Device}] Unknown message: {Message}", RegisterId, message.ToString(Formatting.None));
                    break;
            }
        }

        /// <summary>
        /// Applies each requested cloud profile to its OSD mode (1 and 2 are user modes, other
        /// indexes presets), stopping at the first failure. Applied choices are saved.
        /// </summary>
        private async Task<OsdApplyResponse> ApplyOsdSettingsAsync(OsdApplyRequestData request)
        {
            OsdApplyResponse response = new OsdApplyResponse { id = request.id };
            CalibrationControlManager controlManager = new CalibrationControlManager(_messageCenter);
            // No await follows until ReleaseResource, so the mutex is released on the thread that
            // took it.
            if (!await controlManager.InitialCalibrateControl(ModelName, RegisterId, _logger, 5000, false))
            {
                response.result = 1;
                response.reason = "Monitor is busy";
                return response;
            }
            try
            {
                ICalibrationControl control = controlManager.CalibrationControl;
                if (!control.ConnectMonitor(ModelName, RegisterId, true))
                {
                    response.result = 1;
                    response.reason = "Monitor connection failed";
                    response.handelCode = control.LastError;
                    return response;
                }

                DisplayConfigSetting setting = DisplayConfigSetting.GetMonitorSetting(ModelName, RegisterId, _logger);
                List<OSDSettingData> presets = request.settings.Where(s => s.modeIndex != 1 && s.modeIndex != 2).ToList();
                foreach (OSDSettingData item in request.settings)
                {
                    bool applied;
                    if (item.modeIndex == 1 || item.modeIndex == 2)
                        applied = setting.ApplyUserMode(item.modeIndex, item.setting, control, _logger);
                    else
                        applied = setting.ApplyPresetMode(item.modeIndex, item.setting, control, _logger, item == presets.Last());

                    if (!applied)
                    {
                        response.result = 1;
                        response.reason = $"Apply {item.setting} to mode {item.modeIndex} failed";
                        response.handelCode = control.LastError;
                        break;
                    }

                    if (item.modeIndex == 1)
                        setting.UserMode1 = item.setting;
                    else if (item.modeIndex == 2)
                        setting.UserMode2 = item.setting;
                    else
                        setting.PresetModeSettingList[item.modeIndex] = item.setting;
                }
                setting.SaveMonitorModel(_logger);
                return response;
            }
            finally
            {
                controlManager.ReleaseResource();
            }
        }

        private async Task SendMessageAsync(AbstractMessage message)
        {
            _logger.LogInformation("[{Device}] Send {Message}", RegisterId, message.toJsonStringForLog());
            HttpRequestMessage request = CreateRequest(HttpMethod.Post, "messages", message.toJsonString());
            request.Headers.Add("transId", TransactionIdGenerator.generateTransId().ToString());
            using (HttpResponseMessage response = await _httpClient.SendAsync(request))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        private async Task ReportPropertiesAsync(JObject reported)
        {
            using (HttpResponseMessage response = await _httpClient.SendAsync(CreateRequest(HttpMethod.Patch, "twin/reported", reported.ToString(Formatting.None))))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        private HttpRequestMessage CreateRequest(HttpMethod method, string path, string json = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, $"devices/{Uri.EscapeDataString(RegisterId)}/{path}");
            if (json != null)
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            return request;
        }

        private void PublishTwinsUpdate()
        {
            _messageCenter.Publish(_sender, new AIOTEventMessage
            {
                Event = AIOTEventMessage.AIOTEvent.DeviceTwinsUpdate,
                ModelName = ModelName,
                SerialNumber = RegisterId
            });
        }

        /// <summary>
        /// Logs the whole exception chain and returns the innermost message, the cause.
        /// </summary>
        private string LogError(Exception ex, string action)
        {
            _logger.LogError(ex, "[{Device}] {Action} failed: {Chain}", RegisterId, action, string.Join(" -> ", ex.Unwind(true).Select(e => e.Message)));
            return ex.Unwind(true).Last().Message;
        }

        private void ShowError(Exception ex, string action)
        {
            string cause = LogError(ex, action);
            TaskBarInterface?.ShowBalloon(Resource.string_error, cause, BalloonTimeout);
        }
    }
}
