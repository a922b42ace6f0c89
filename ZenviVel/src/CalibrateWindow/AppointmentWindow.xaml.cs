/*
 * Runs a scheduled calibration in a window. On load the window positions itself over the target
 * display and takes calibration control. It then connects the monitor and a sensor, falling back
 * to an embedded sensor when the appointment allows it, and opens either a warm-up page or the
 * calibrating page. Pages report back through CalibrationProcessEnd, and a successful warm-up
 * starts a countdown that opens calibration when it ends or when the start button is pressed. Each
 * failure sets Result and closes the window, and callers read Result, ErrorCode and HistoryList
 * after it closes.
 */
using ZenviVel.Appointment;
using ZenviVel.Calibrator;
using ZenviVel.CalibrateWindow.Pages;
using ZenviVel.CalibrationTarget;
using ZenviVel.DataType;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

using DotNetMonitorInfoCLR;

namespace ZenviVel.CalibrateWindow
{


	/// <summary>
	/// 預約時可見的模式窗
	/// </summary>
	public partial class AppointmentWindow : Window, ICalibrationWindow
	{
		/// <summary>
		/// 訊息中心
		/// </summary>
		public IProArtMessageCenter MessageCenter { get; private set; }

		private AppointmentData _appointmentData;
		private ZenviVelCore.CalibrationControlManager _controlManager;
		private ILogger _logger;
		private IDisplayModel _currentDisplay;
		/// <summary>
		/// Parsed from the appointment in the constructor; the later steps in Window_Loaded
		/// dereference it with the null-forgiving operator.
		/// </summary>
		private ICalibrationData? _calibrationData = null;
		private DispatcherTimer _warmupTimer;
		/// <summary>
		/// Ticks left in the warm-up countdown; with the one-minute interval set in the
		/// constructor, 30 ticks is about 30 minutes. It is reset to 30 each time a warm-up
		/// succeeds.
		/// </summary>
		private int _warmupCounter = 30;
		private DateTimeOffset _triggerTime;
		private AppointmentSource _source;

		/// <summary>
		/// 預約任務的執行結果代號
		/// </summary>
		public AppointmentResultStatus Result { get; private set; } = AppointmentResultStatus.Idle;

		/// <summary>
		/// 歷史檔案記錄
		/// </summary>
		public List<HistoryModel> HistoryList { get; private set; } = new List<HistoryModel>();

		/// <summary>
		/// The error code during calibration.
		/// </summary>
		public int ErrorCode { get; private set; } = 0;

		/// <summary>
		/// 現在的螢幕模型
		/// </summary>
		public IDisplayModel CurrentDisplayModel { get => _currentDisplay; }

		/// <summary>
		/// Replaced by the constructor argument when one is given, and passed to every
		/// CalibratingPage this window creates.
		/// </summary>
		private ColorCenterMetaData _colorCenterMetaData = new ColorCenterMetaData();

		/// <summary>
		/// Init Appointment Calibration Window<br/>
		/// 初始化預約功能窗
		/// </summary>
		/// <param name="appointment"></param>
		/// <param name="displayModel"></param>
		/// <param name="messgeCenter"></param>
		/// <param name="logger"></param>
		/// <param name="colorCenterMetaData"></param>
		public AppointmentWindow(AppointmentData appointment, IDisplayModel displayModel, IProArtMessageCenter messgeCenter, ILogger logger, ColorCenterMetaData? colorCenterMetaData = null)
		{
			InitializeComponent();
			if (colorCenterMetaData != null)
				_colorCenterMetaData = colorCenterMetaData;
			// Created here but not started; it starts only after the warm-up page reports success.
			_warmupTimer = new DispatcherTimer();
			_warmupTimer.Interval = TimeSpan.FromMinutes(1);
			_warmupTimer.Tick += WarmupTimer_Tick;
			_appointmentData = appointment;
			_currentDisplay = displayModel;
			MessageCenter = messgeCenter;
			_logger = logger;
			_calibrationData = CalibrationData.ParsingFromAppointment(_appointmentData);
			_controlManager = new CalibrationControlManager(MessageCenter);
			// Paired with RestoreForCurrentThread in Window_Closed.
			PowerManager.PreventForCurrentThread(true);

			// Assigned here so it is in place before Window_Loaded calls InitialCalibrateControl.
			_controlManager.PreConfigHelper = new CalibrationPreConfigHelper(_currentDisplay, logger);
		}

		private void WarmupTimer_Tick(object? sender, EventArgs e)
		{
			// Starting from 30, ticks 1 to 29 show 29 down to 1, and the 30th tick reaches 0,
			// stops the timer, hides the dialog and opens the calibrating page.
			_warmupCounter--;
			if (_warmupCounter <= 0)
			{
				_warmupTimer.Stop();
				MessageDialog.Visibility = Visibility.Hidden;
				// The refresh rate falls back to 60 when the display or its current setting is
				// null; the same fallback is repeated in Window_Loaded and StartButton_Click.
				double frequency = 60;
				var responseSetting = _currentDisplay?.GetCurrentSetting();
				if (responseSetting != null)
				{
					frequency = responseSetting.DisplayFrequency;
				}
				ContentFrame.Navigate(new CalibratingPage(this, _calibrationData, _controlManager.CalibrationControl, frequency, _logger, true, _colorCenterMetaData));
			}
			else
				Message.Text = string.Format(Resource.string_warmup_counter, _warmupCounter);
		}

		/// <summary>
		/// Process when calibration process was ended.
		/// </summary>
		/// <param name="result"></param>
		public void CalibrationProcessEnd(int result)
		{
			_logger.LogInformation($"CalibrationProcessEnd: {ContentFrame.Content.GetType()} - {result}");
			// Only CalibratingPage and WarmupPage are handled; a result from any other page leaves
			// the window open and Result unchanged.
			switch (ContentFrame.Content)
			{
				case CalibratingPage calibratingPage:
					{
						CalibratingPage? page = ContentFrame.Content as CalibratingPage;
						ErrorCode = result;
						if (result != 0)
						{
							Result = AppointmentResultStatus.CalibrateError;
						}
						else
						{
							if (page != null)
							{
								// History is copied only on success, so after an error HistoryList
								// keeps its earlier value, which starts as an empty list.
								HistoryList = page.HistroyList;
							}
							Result = AppointmentResultStatus.Success;
						}
					}
					Close();
					break;
				case WarmupPage warmupPage:
					{
						if (result != 0)
						{
							Result = AppointmentResultStatus.CalibrateError;
							ErrorCode = result;
							Close();
						}
						else
						{
							// A successful warm-up shows the countdown dialog and starts the
							// timer; StartButton_Click can end the wait early.
							_warmupCounter = 30;
							MessageDialog.Visibility = Visibility.Visible;
							Message.Text = string.Format(Resource.string_warmup_counter, _warmupCounter);
							_warmupTimer.Start();

						}
					}
					break;
			}

		}

		/// <summary>
		/// Close action in window.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_Closed(object sender, EventArgs e)
		{
			// Closed runs after Closing, so the control manager has already been released when
			// this restores the power state taken in the constructor.
			PowerManager.RestoreForCurrentThread();
			MessageCenter.Publish<DialogFilterMessage>(this, new DialogFilterMessage(false, null, null));
		}

		/// <summary>
		/// Action when window is loaded.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The window is made Normal so that Top and Left take effect, then it is maximized on
			// the display that contains that point.
			WindowState = WindowState.Normal;

			// Matches window's pixel scaling to its underlying display
			Window mainWindow = Window.GetWindow(this);
			PresentationSource psource = PresentationSource.FromVisual(mainWindow);
			Matrix m = psource.CompositionTarget.TransformToDevice;

			// M11 is the horizontal device scale and is used for both axes. Example: for a display
			// at left 1920, top 0, size 2560x1440 at scale 1.5, Left = ceil((1920+640)/1.5) = 1707
			// and Top = ceil(360/1.5) = 240.
			double scalingFactor = m.M11;

			Rect dispRect = _currentDisplay.GetDisplayArea();

			_logger.LogInformation("Select Display Area: {Left}, {Top}, {Width}, {Height}",
				dispRect.Left, dispRect.Top, dispRect.Width, dispRect.Height);

			Top = Math.Ceiling((dispRect.Top + dispRect.Height / 4) / scalingFactor);
			Left = Math.Ceiling((dispRect.Left + dispRect.Width / 4) / scalingFactor);

			_logger.LogInformation("Move Window To: {Left}, {Top}", Left, Top);
			WindowState = WindowState.Maximized;

			// 1. Pre-Set Display Info / Request Ownership / Init Calibration Control
			var forceResult = await _controlManager.InitialCalibrateControl(CurrentDisplayModel, _logger, 5000, true, true, "AppointmentWindow_Loaded");
			// A false result from InitialCalibrateControl ends the appointment as Conflict before
			// any monitor access.
			if (!forceResult)
			{
				_logger.LogError("InitalCalibrateControl Failed");
				Result = AppointmentResultStatus.Conflict;
				Close();
				return;
			};

			// 2. Connect monitor
			bool openResult = _controlManager.CalibrationControl.ConnectMonitor(_appointmentData.ModelName, _appointmentData.SerialNumber, true);
			if (!openResult)
			{
				_logger.LogError("Connect Monitor Failed");
				Result = AppointmentResultStatus.MonitorConnectionError;
				Close();
				return;
			}

			// 2.5 Check support embeded sensor
			int supportSensor = 0;
			int correlationType = 0;
			int sensorPosition = 0;
			// SupportedEmbeddedSensor is updated only when the query succeeds and reports a
			// positive value; otherwise it keeps the value parsed from the appointment.
			bool supportSensorResult = _controlManager.CalibrationControl.GetEmbeddedSensorSupport(ref supportSensor, ref correlationType, ref sensorPosition);
			if (supportSensorResult)
			{
				if (supportSensor > 0)
				{
					_calibrationData!.SupportedEmbeddedSensor = supportSensor;
				}
			}

			// 2.8 publish AIOT USB connected
			_controlManager.MessageCenter.Publish<AIOTEventMessage>(this, new AIOTEventMessage() { 
				Event = AIOTEventMessage.AIOTEvent.USBConnectted, 
				ModelName = _appointmentData.ModelName,
				SerialNumber = _appointmentData.SerialNumber
			});




			// 3. Connect sensor
			var config = _calibrationData?.CalibratorParameter.InstrumentType as EmbeddedConfig;
			// When the appointment's instrument is an embedded sensor, its type is aligned with
			// what the monitor reported, before the connect call.
			if (config != null)
			{
				if (config.InstrumentType != _calibrationData?.SupportedEmbeddedSensor)
				{
					config.SetInstrumentType(_calibrationData!.SupportedEmbeddedSensor);
				}
			}


			bool connectStatus = _controlManager.CalibrationControl.ConnectSensor(_calibrationData!.CalibratorParameter);
			if (!connectStatus)
			{
				// The fallback uses type 8 when the monitor reported no embedded sensor, together
				// with an Auto profile. On success it replaces CalibratorParameter, so the pages
				// and the log below use the fallback sensor.
				if (_appointmentData.UseEmbeddedCalibratorBackup)
				{
					int embeddedType = _calibrationData!.SupportedEmbeddedSensor == 0? 8 : _calibrationData.SupportedEmbeddedSensor;
					var embeddedParam = new CalibratorConnectParameter
					{
						InstrumentType = new EmbeddedConfig(embeddedType),
						Profile = new CalibratorProfile
						{
							ProfileChannel = 0,
							ProfileType = CalibratorProfileType.TYPE_AUTO,
							ProfileIndexType = 1,
							ProfileName = "Auto",
							ProfilePath = "",
						}

					};

					connectStatus = _controlManager.CalibrationControl.ConnectSensor(embeddedParam);
					if (!connectStatus)
					{
						_logger.LogError("InitalCalibrateControl Failed");
						Result = AppointmentResultStatus.CalibratorError;
						Close();
						return;
					}
					else
					{
						_calibrationData.CalibratorParameter = embeddedParam;
					}
				}
				else
				{
					// Without the backup option, a failed sensor connection ends as
					// CalibratorError with no retry.
					Result = AppointmentResultStatus.CalibratorError;
					Close();
					return;
				}
			}
			else
			{

				// A null profile skips this step. For TYPE_INDEX the profile is applied only if an
				// equal entry is in the calibrator's list, and when none matches nothing is set
				// and loading continues. Every other profile type is applied directly.
				var profileList = _controlManager.CalibrationControl.GetCalibratorProfileList();
				var profile = _calibrationData.CalibratorParameter.Profile;
				if (profile != null)
				{
					switch (profile.ProfileType)
					{
						case CalibratorProfileType.TYPE_INDEX:
							foreach (var item in profileList)
							{
								if (item == profile)
								{
									if (!_controlManager.CalibrationControl.SetCalibraotrProfile(item))
									{
										_logger.LogError("Can't set Calibrator Profile");
										Result = AppointmentResultStatus.CalibratorError;
										Close();
										return;
									}
									else
									{
										// This break leaves only the foreach, so the first
										// matching entry is the one applied; the break at the end
										// of the case then leaves the switch.
										break;
									}
								}
							}
							break;
						default:
							if (!_controlManager.CalibrationControl.SetCalibraotrProfile(profile))
							{
								_logger.LogError("Can't set Calibrator Profile");
								Result = AppointmentResultStatus.CalibratorError;
								Close();
								return;
							}
							break;
					}
				}


			}

			// Logged after any fallback replacement, so it records the parameters actually in use.
			_logger.LogInformation("Calibration Data:\n{CalibrationData}", Newtonsoft.Json.JsonConvert.SerializeObject(_calibrationData, Formatting.Indented));

			// The warm-up page reports its result through CalibrationProcessEnd, which then starts
			// the countdown; without auto warm-up, calibration begins at once.
			if (_appointmentData.AutoWarmUp)
			{
				double frequency = 60;
				var responseSetting = _currentDisplay?.GetCurrentSetting();
				if (responseSetting != null)
				{
					frequency = responseSetting.DisplayFrequency;
				}
				ContentFrame.Navigate(new WarmupPage(this, _calibrationData, _controlManager.CalibrationControl, frequency, _logger, true));
			}
			else
			{
				double frequency = 60;
				var responseSetting = _currentDisplay?.GetCurrentSetting();
				if (responseSetting != null)
				{
					frequency = responseSetting.DisplayFrequency;
				}
				ContentFrame.Navigate(new CalibratingPage(this, _calibrationData, _controlManager.CalibrationControl, frequency, _logger, true, _colorCenterMetaData));
			}
		}

		private void StartButton_Click(object sender, RoutedEventArgs e)
		{
			// Stopping the timer first keeps a later tick from opening a second calibrating page.
			_warmupTimer.Stop();
			MessageDialog.Visibility = Visibility.Hidden;
			double frequency = 60;
			var responseSetting = _currentDisplay?.GetCurrentSetting();
			if (responseSetting != null)
			{
				frequency = responseSetting.DisplayFrequency;
			}
			ContentFrame.Navigate(new CalibratingPage(this, _calibrationData, _controlManager.CalibrationControl, frequency, _logger, true, _colorCenterMetaData));
		}

		private void Window_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
		{
			_logger.LogInformation("AppointmentWindow_Closing");
			// Runs before Window_Closed, and on every close path, including the early failure
			// returns in Window_Loaded.
			_controlManager?.ReleaseResource();
		}
	}
}
