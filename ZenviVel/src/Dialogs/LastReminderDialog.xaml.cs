/*
 * Shows a small reminder window at the bottom right of the primary screen before a calibration,
 * and reports the user's choice through Result. A ten-minute display timer closes the dialog as
 * CalibrateNow if nobody acts, while Calibrate now and Abort stop that timer and close with their
 * own result. Postpone minimizes the window and starts a one-shot postpone timer. Its tick
 * restores the window, re-enables two buttons and restarts the display timer. A text link opens
 * the sensor tutorial for the calibrator picked from the appointment's name. Closing the dialog
 * also closes that tutorial and turns a postponed appointment into an aborted one.
 */
namespace ZenviVel.Dialogs
{
    using System;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Threading;

    using H.Pipes;

    using Microsoft.Extensions.Logging;

    using ZenviVel.Appointment;
    using ZenviVel.Calibrator;
    using ZenviVel.DataType;
    using ZenviVel.MessageBroker;
    using ZenviVel.Models;

    using DotNetMonitorInfoCLR;

    public partial class LastReminderDialog : Window
    {
        private AppointmentData _currentAppointment;
        private IDisplayModel? _displayModel;
        private DateTimeOffset _triggerTime;
        private ILogger? _logger;

        private const int DefaultWidth = 360;
        private const int DefaultGap = 24;
        private DispatcherTimer _displayTimer;
        private DispatcherTimer _postponeTimer;

        /// <summary>
        /// Stays Idle when the window closes by any route other than the buttons or the timeout.
        /// </summary>
        public AppointmentResultStatus Result { get; set; } = AppointmentResultStatus.Idle;

        public LastReminderDialog(AppointmentData appointment, IDisplayModel? displayModel, IProArtMessageCenter messageCenter, ILogger? logger)
        {
            this.InitializeComponent();
            _currentAppointment = appointment;
            _displayModel = displayModel;
            _logger = logger;

            // Must run after _currentAppointment is set, because it reads the appointment's
            // calibrator name.
            InitCalibratorConfig();

            var primaryMonitor = GetPrimaryDisplay();
            DisplaySetting? primaryDisplaySetting = primaryMonitor?.GetCurrentSetting();
            if (primaryDisplaySetting == null)
            {
                // With no display setting and a 1920-wide screen, Left = 1920 - 360 - 24 = 1536.
                // Top starts at FullPrimaryScreenHeight, and Window_Loaded lifts it by the
                // window's height.
                Left = SystemParameters.PrimaryScreenWidth - DefaultWidth - DefaultGap;
                Top = SystemParameters.FullPrimaryScreenHeight;
            }
            else
            {
                // A known primary display setting shifts the same position by that display's Left
                // and Top.
                Left = primaryDisplaySetting.Left + SystemParameters.PrimaryScreenWidth - DefaultWidth - DefaultGap;
                Top = primaryDisplaySetting.Top + SystemParameters.FullPrimaryScreenHeight;
            }


            //Timer to dispaly dialog
            _displayTimer = new DispatcherTimer();
            // Start after Stop restarts the interval, so each time the window is shown again the
            // user gets a fresh ten minutes before DisplayTimer_Tick closes it.
            _displayTimer.Interval = TimeSpan.FromMinutes(10);
            _displayTimer.Tick += DisplayTimer_Tick;
            _displayTimer.Start();

            //Timer to postpone
            _postponeTimer = new DispatcherTimer();
            // Its interval is set on each click in Button_Postpone_Click.
            _postponeTimer.Tick += PostponeTimer_Tick;
        }

        private void PostponeTimer_Tick(object? sender, EventArgs e)
        {
            // Postpone and its combo box stay disabled, so the user can postpone only once per
            // dialog.
            Button_Abort.IsEnabled = true;
            Button_CalibrateNow.IsEnabled = true;

            // Stopping the timer here makes it fire a single time per postpone.
            _postponeTimer.Stop();
            WindowState = WindowState.Normal;
            _displayTimer.Start();
        }

        private void DisplayTimer_Tick(object? sender, EventArgs e)
        {
            //Timeout
            _logger?.LogInformation("Last reminder dialog is timeout. Calibrate Now");
            Hide();
            _displayTimer.Stop();
            Result = AppointmentResultStatus.CalibrateNow;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Places the bottom edge at FullPrimaryScreenHeight; this line does not add the
            // display setting's Top offset used in the constructor.
            Top = SystemParameters.FullPrimaryScreenHeight - this.Height;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A DispatcherTimer still ticks inside the tutorial's modal loop, so a timeout can
            // close this dialog while the tutorial is open; it is closed along with the dialog.
            if (_sensorTutorial is not null)
            {
                if (_sensorTutorial.IsVisible)
                {
                    _sensorTutorial.Close(); 
                }
            }
            // A still-postponed appointment is saved as aborted when the dialog closes, whatever
            // Result holds.
            if (_currentAppointment.Status == AppointmentStatus.Postpone)
            {
                _currentAppointment.Status = AppointmentStatus.Abort;
                _currentAppointment.SaveAppointment();
            }
        }

        private void Button_CalibrateNow_Click(object sender, RoutedEventArgs e)
        {
            _logger?.LogInformation("User calibrate now.");
            _displayTimer.Stop();
            Result = AppointmentResultStatus.CalibrateNow;
            Close();
        }

        private void Button_Postpone_Click(object sender, RoutedEventArgs e)
        {
            Button_Postpone.IsEnabled = false;
            Button_Abort.IsEnabled = false;
            Button_CalibrateNow.IsEnabled = false;
            ComboBox_Postpone.IsEnabled = false;

            //Stop whole jobs, calibration will re-run
            _displayTimer.Stop();
            WindowState = WindowState.Minimized;
            _logger?.LogInformation("User postpone the appointment.");
            // Index 0, -1 when nothing is selected, or any unlisted index all fall to the
            // 15-minute default.
            switch (ComboBox_Postpone.SelectedIndex)
            {
                case 0:
                default:
                    _postponeTimer.Interval = TimeSpan.FromMinutes(15);
                    _logger?.LogInformation("Postpone 15 mins");
                    break;
                case 1:
                    _postponeTimer.Interval = TimeSpan.FromMinutes(30);
                    _logger?.LogInformation("Postpone 30 mins");
                    break;
                case 2:
                    _postponeTimer.Interval = TimeSpan.FromHours(1);
                    _logger?.LogInformation("Postpone 1 hour");
                    break;
                case 3:
                    _postponeTimer.Interval = TimeSpan.FromHours(2);
                    _logger?.LogInformation("Postpone 2 hour");
                    break;
            }
            _postponeTimer.Start();
        }

        private void Button_Abort_Click(object sender, RoutedEventArgs e)
        {
            _logger?.LogInformation("User abort the appointment.");
            _displayTimer.Stop();
            Result = AppointmentResultStatus.Cancelled;
            Close();
        }

        SensorTutorialWindow? _sensorTutorial = null;
        /// <summary>
        /// The field initializer runs before the constructor, and this config stays in use when
        /// InitCalibratorConfig matches no name.
        /// </summary>
        ICalibratorConfig _calibratorConfig = new I1DisplayProConfig();

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_displayModel != null)
            {
                // ShowDialog blocks here, so CoverGrid is visible only while the tutorial is open.
                // _sensorTutorial is kept so Window_Closing can reach the tutorial.
                _sensorTutorial = new SensorTutorialWindow(_displayModel, _calibratorConfig, _logger);
                CoverGrid.Visibility = Visibility.Visible;
                _sensorTutorial.ShowDialog();
                CoverGrid.Visibility = Visibility.Hidden;
                _sensorTutorial = null;
            }
        }
        /// <summary>
        /// Returns the first monitor that reports itself as primary, or null when none does.
        /// </summary>
        public static MonitorInfo? GetPrimaryDisplay()
        {
            var monitors = MonitorInfo.GetAllMonitor();

            foreach ( var monitor in monitors )
            {
                if (monitor.IsPrimary()) return monitor;
            }

            return null;
        }

        private void InitCalibratorConfig()
        {
            // The checks run in order and the first match wins. The Spyder entries call Contains
            // on their CalibratorName with the appointment's name; the others need an exact Equals
            // match.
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
                _calibratorConfig = new EmbeddedConfig(8);
            }
        }
    }
}
