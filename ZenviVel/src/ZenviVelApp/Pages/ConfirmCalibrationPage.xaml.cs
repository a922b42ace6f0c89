/*
 * Holds the user on a 30-minute display warm-up before calibration. A one-minute DispatcherTimer,
 * started in the constructor, advances a progress bar by one each tick. Next confirms a skip if
 * warm-up is unfinished, stops the timer and opens the calibration window modally. After that
 * window closes, it releases controlManager resources and moves the main window to the history
 * page. Back uses navigation history when available and otherwise asks the main window for the
 * calibration target page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Microsoft.Extensions.Logging;
using ZenviVel.CalibrateWindow;
using ZenviVel.CalibrationTarget;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.ZenviVelCore;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// ConfirmCalibrationPage.xaml 的互動邏輯
    /// </summary>
    public partial class ConfirmCalibrationPage : Page
    {
        ICalibrationData calibrationData { get; set; }

        ILogger logger;

        DispatcherTimer warmupTimer;

        CalibrationControlManager controlManager;

        CalibrateWindow.CalibrateWindow calibrateWindow;
        

        public ConfirmCalibrationPage(int currentStep, ICalibrationData calibrationData, CalibrationControlManager controlManager, ILogger logger)
        {
            InitializeComponent();
            DataContext = this;
            this.controlManager = controlManager;
            this.calibrationData = calibrationData;
            this.logger = logger;

            StepIndicator.StepsSource = calibrationData.Steps;
            this.StepIndicator.CurrentStep = currentStep;


            this.WarmUpTimeProgressBar.Value = 0;

            warmupTimer = new DispatcherTimer();
            // Each tick adds one to the progress bar, so 30 ticks take about 30 minutes.
            warmupTimer.Interval = TimeSpan.FromMinutes(1);
            warmupTimer.IsEnabled = true;
            warmupTimer.Tick += new EventHandler(WarmupTimer_Tick);
            warmupTimer.Start();
        }

        private void WarmupTimer_Tick(object sender, EventArgs e)
        {
            // The value reaches 30 on the 30th tick, and the 31st tick, about 31 minutes in, shows
            // the completion state and stops the timer.
            if (this.WarmUpTimeProgressBar.Value < 30)
            {
                this.WarmUpTimeProgressBar.Visibility = Visibility.Visible;
                this.WarmUpTimeProgressBar.Value++;
                this.WarmupMessageText.Text = $"( {this.WarmUpTimeProgressBar.Value} / 30 ) min left";
                this.CompleteWarmupImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.WarmUpTimeProgressBar.Visibility = Visibility.Collapsed;
                warmupTimer.Stop();
                this.WarmupMessageText.Text = "Warmup Complete";
                this.CompleteWarmupImage.Visibility = Visibility.Visible;
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // A value below 30 means fewer than 30 ticks have passed.
            if (this.WarmUpTimeProgressBar.Value < 30)
            {
                var dialog = new Dialogs.MessageDialog(false, controlManager.MessageCenter)
                {
                    Title = Resource.string_skip_warm_up_timer_title,
                    Message = Resource.string_skip_warm_up_timer_content,
                    ButtonType = MessageBoxButton.YesNo,
                    PositiveText = Resource.string_skip,
                    NegativeText = Resource.string_wait,
                    Owner = Window.GetWindow(this)
                };

                dialog.ShowDialog();
                // Only an explicit false (Wait) keeps the user here; any other result continues to
                // calibration.
                if (dialog.DialogResult == false)
                    return;
            }



            this.warmupTimer.Stop();
            // The page must be hosted in a ZenviVelMainWindow, since the cast result is used
            // without a null check.
            var mainWindow = Window.GetWindow(this) as ZenviVelMainWindow;

            // Disabled before the modal window opens so a second click cannot start another
            // calibration.
            this.NextButton.IsEnabled = false;

            this.calibrateWindow = new CalibrateWindow.CalibrateWindow(mainWindow.GetCurrentDisplayModel(),
                    this.calibrationData,
                    controlManager,
                    CalibrateWindow.ICalibrationWindow.CalibrateType.Calibrating,
                    mainWindow.MessageCenter, this.logger);


            // ShowDialog blocks until the calibration window closes, so resource release and
            // navigation happen only afterwards.
            this.calibrateWindow.ShowDialog();

            this.controlManager.ReleaseResource();

            var win = Window.GetWindow(this) as ZenviVelMainWindow;


            win.GoToHistroyPage();
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // The fallback covers a page shown without a back entry in its navigation history.
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
            else
            {
                var win = Window.GetWindow(this) as ZenviVelMainWindow;


                win.GoToCalibrationTargetPage();
            }

        }
    }
}
