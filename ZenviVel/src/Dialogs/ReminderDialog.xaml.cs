/*
 * Shows a small dialog near the bottom-right of the primary screen that reminds the user of an
 * upcoming calibration appointment or, in result mode, keeps its default texts. The constructor
 * stores the appointment, display list and logger, fills the message and picks a calibrator config
 * through InitReminder, places the window and starts a two-minute timer that closes it with a
 * false result. Clicking the tutorial text opens SensorTutorialWindow modally for the display
 * whose serial number matches the appointment, using the chosen calibrator config. Closing this
 * dialog also closes that tutorial if it is still open, and the buttons and the timer each end the
 * dialog by setting DialogResult.
 */
using DotNetMonitorInfoCLR;
using Microsoft.Extensions.Logging;
using ZenviVel.Appointment;
using ZenviVel.Calibrator;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ZenviVel.Dialogs
{
    /// <summary>
    /// ReminderDialog.xaml 的互動邏輯
    /// </summary>
    public partial class ReminderDialog : Window
    {
        /// <summary>
        /// Width the placement math assumes for the window, and the margin kept from the screen
        /// edge; on a 1920-wide primary screen the left edge lands at 1920 - 360 - 24 = 1536.
        /// </summary>
        private const int DefaultWidth = 360;
        private const int DefaultGap = 24;

        /// <summary>
        /// Set only while the tutorial is open so Window_Closing can reach it; reset to null once
        /// its ShowDialog returns.
        /// </summary>
        private SensorTutorialWindow? _sensorTutorial = null;
        /// <summary>
        /// Kept when the appointment is missing, when its calibrator name matches none of the known
        /// names, or when InitReminder is skipped.
        /// </summary>
        private ICalibratorConfig _calibratorConfig = new I1DisplayProConfig();
        private List<IDisplayModel> _displayList = [];
        private DispatcherTimer? mTimer;
        private AppointmentData? _currentAppointment = null;
        private IProArtMessageCenter? _messageCenter;
        /// <summary>
        /// The appointment's display from the list, or null when no serial number matches or the
        /// match is not a DisplayModel; null makes the tutorial link show an error instead.
        /// </summary>
        private DisplayModel? _displayModel;
        private ILogger? _logger;

        /// <summary>
        /// 構築一個`ReminderDialog`。
        /// </summary>
        /// <param name="appointmentData"></param>
        /// <param name="displayList"></param>
        /// <param name="messageCenter"></param>
        /// <param name="logger"></param>
        /// <param name="isShowAppointmentResult">是否為顯示預約結果，而不是顯示預約提醒。true為顯示預約結果。</param>
        public ReminderDialog(AppointmentData appointmentData, List<IDisplayModel> displayList, IProArtMessageCenter messageCenter, ILogger logger, bool isShowAppointmentResult = false)
        {
            InitializeComponent();
            _currentAppointment = appointmentData;
            _logger = logger;
            _displayList = displayList;
            _messageCenter = messageCenter;

            // In result mode the appointment is not read, so the dependency-property defaults stay
            // in place and no display or calibrator config is chosen.
            if (isShowAppointmentResult is false) InitReminder();

            var screenWidth = SystemParameters.PrimaryScreenWidth;
            MonitorInfo? primaryMonitor = GetPrimaryDisplay();
            DisplaySetting? currentSetting = primaryMonitor?.GetCurrentSetting();

            // Without the primary monitor's setting the position is relative to the origin;
            // otherwise it is shifted by that setting's Left and Top. Top starts at the
            // full-screen height, below the visible area, and Window_Loaded moves it up once the
            // real Height is known.
            if (currentSetting is null)
            {
                Left = screenWidth - DefaultWidth - DefaultGap;
                Top = SystemParameters.FullPrimaryScreenHeight;
            }
            else
            {
                Left = currentSetting.Left + screenWidth - DefaultWidth - DefaultGap;
                Top = currentSetting.Top + SystemParameters.FullPrimaryScreenHeight;
            }
            WindowStartupLocation = WindowStartupLocation.Manual;
            // Lets the XAML bind to the dependency properties declared below.
            DataContext = this;

            mTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMinutes(2)
            };
            mTimer.Tick += MTimer_Tick;
            mTimer.Start();
        }

        /// <summary>
        /// These defaults show until InitReminder overwrites them, so they are what result mode
        /// displays.
        /// </summary>
        private static DependencyProperty PositiveTextProperty =
            DependencyProperty.Register(
               "PositiveTextProperty",
               typeof(string),
               typeof(ReminderDialog),
               new PropertyMetadata(Resource.string_check_appointment)
               );
        public string PositiveText
        {
            get { return (string)GetValue(PositiveTextProperty); }
            set { SetValue(PositiveTextProperty, value); }
        }

        private static DependencyProperty NegativeTextProperty =
            DependencyProperty.Register(
               "NegativeTextProperty",
               typeof(string),
               typeof(ReminderDialog),
               new PropertyMetadata(Resource.string_ok)
               );
        public string NegativeText
        {
            get { return (string)GetValue(NegativeTextProperty); }
            set { SetValue(NegativeTextProperty, value); }
        }

        private static DependencyProperty ReminderMessageProperty =
            DependencyProperty.Register(
               "ReminderMessageProperty",
               typeof(string),
               typeof(ReminderDialog),
               new PropertyMetadata(Resource.string_ok)
               );
        public string ReminderMessage
        {
            get { return (string)GetValue(ReminderMessageProperty); }
            set { SetValue(ReminderMessageProperty, value); }
        }

        private static DependencyProperty CalibratorToturialVisibleProperty =
           DependencyProperty.Register(
               "CalibratorToturialVisibleProperty",
               typeof(Visibility),
               typeof(ReminderDialog),
               new PropertyMetadata(Visibility.Collapsed)
               );
        public Visibility CalibratorToturialVisibale
        {
            get { return (Visibility)GetValue(CalibratorToturialVisibleProperty); }
            set { SetValue(CalibratorToturialVisibleProperty, value); }
        }

        private void MTimer_Tick(object? sender, EventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog; the timer is stopped
            // first so it does not fire again.
            mTimer?.Stop();
            DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Uses the laid-out Height to keep DefaultGap above the bottom of the full-screen
            // area, e.g. 1040 - 200 - 24 = 816; the monitor Top offset added in the constructor is
            // not applied here.
            Top = SystemParameters.FullPrimaryScreenHeight - Height - DefaultGap;
        }

        private void Window_Closing(object? sender, CancelEventArgs e)
        {
            // Stopping here also covers closes that do not go through the buttons or the tick.
            mTimer?.Stop();
            // //在視窗關閉時強制關閉校色器教學視窗
            if (_sensorTutorial != null)
            {
                // The tutorial can still be open here because the timer keeps ticking while the
                // tutorial's modal loop runs.
                if (_sensorTutorial.IsVisible) _sensorTutorial.Close();
            }
        }

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_displayModel != null)
            {
                ErrorTextBlock.Visibility = Visibility.Collapsed;
                // A new tutorial window per click; CoverGrid covers this dialog while ShowDialog
                // blocks, and both are undone when it returns.
                _sensorTutorial = new SensorTutorialWindow(_displayModel, _calibratorConfig, _logger);
                CoverGrid.Visibility = Visibility.Visible;

                _sensorTutorial.ShowDialog();

                CoverGrid.Visibility = Visibility.Collapsed;
                _sensorTutorial = null;
            }
            else
            {
                ErrorTextBlock.Text = Resource.string_display_not_connected;
                ErrorTextBlock.Visibility = Visibility.Visible;
            }
        }

        private void PositiveButton_Click(object sender, RoutedEventArgs e)
        {
            mTimer?.Stop();
            DialogResult = true;
        }

        private void NegativeButton_Click(object sender, RoutedEventArgs e)
        {
            mTimer?.Stop();
            DialogResult = false;
        }

        private void InitReminder()
        {
            if (_currentAppointment is null)
            {
                _logger?.LogError("ReminderDialog: Init failed, appointment is null");
                Title = Resource.string_error;
                ReminderMessage = Resource.string_appointme_not_exist_message;
                PositiveText = Resource.string_check_appointment;
                NegativeText = Resource.string_ok;

                return;
            }

            // 初始化預約
            // 找預約感測器在不在現有顯示器裡面
            foreach (var item in _displayList)
            {
                // The first display with an equal serial number wins and the loop stops there.
                if (item.SerialNumber.Equals(_currentAppointment.SerialNumber))
                {
                    _displayModel = item as DisplayModel;
                    break;
                }
            }

            // When GetNextService yields null the format argument is null, so the date slot in the
            // message stays empty; otherwise it shows year/month/day and 24-hour time.
            var nextService = _currentAppointment.GetNextService();

            var content = string.Format(
                Resource.string_reminder_content,
                nextService?.ToString("yyyy/MM/dd HH:mm"));

            Title = Resource.string_calibration_reminder;
            ReminderMessage = content;
            PositiveText = Resource.string_check_appointment;
            NegativeText = Resource.string_ok;

            // Runs last, once the appointment is known to be non-null.
            InitCalibratorConfig();
        }

        private void InitCalibratorConfig()
        {
            if (_currentAppointment is null) return;

            // Checks run in order and the first match wins: I1DisplayPro, K10 and embedded need an
            // exact name, while the two Spyder configs test with Contains on their own
            // CalibratorName; an unmatched name leaves the current config.
            if (_currentAppointment.CalibratorName.Equals(I1DisplayProConfig.CalibratorName))
            {
                _calibratorConfig = new I1DisplayProConfig();
            }
            else if (Spyder5EliteConfig.CalibratorName.Contains(_currentAppointment.CalibratorName))
            {
                _calibratorConfig = new Spyder5EliteConfig();
            }
            else if (SpyderXEliteConfig.CalibratorName.Contains(_currentAppointment.CalibratorName))
            {
                _calibratorConfig = new SpyderXEliteConfig();
            }
            else if (_currentAppointment.CalibratorName.Equals(K10Config.CalibratorName))
            {
                _calibratorConfig = new K10Config();
            }
            else if (_currentAppointment.CalibratorName.Equals(EmbeddedConfig.CalibratorName))
            {
                _calibratorConfig = new EmbeddedConfig(8); // 這個的width跟height會依型號而定
            }
        }

        #region Duplicate functions from DisplayModel to here to get rid of Circular Dependency
        /// <summary>
        /// Returns the first monitor that reports itself primary, or null when none does, which the
        /// constructor treats as no monitor offset.
        /// </summary>
        private MonitorInfo? GetPrimaryDisplay()
        {
            List<MonitorInfo> monitorinfos = MonitorInfo.GetAllMonitor();

            foreach (MonitorInfo monitorinfo in monitorinfos)
            {
                if (monitorinfo.IsPrimary())
                    return monitorinfo;
            }
            return null;
        }
        #endregion
    }
}
