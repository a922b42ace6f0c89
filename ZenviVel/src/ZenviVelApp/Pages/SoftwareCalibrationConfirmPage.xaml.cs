/*
 * Runs the last two phases of the calibration wizard from a single Next button, switched by
 * isAdjustBrightness. In the first phase, Next opens a modal brightness-adjustment window. Success
 * swaps in the completion icon, shows the warm-up panel and starts a one-minute timer that steps a
 * progress bar toward 30. In the second phase, Next offers to skip the remaining warm-up when the
 * bar is below 30. It then stops the timer, runs the software calibration window modally, releases
 * the control resources and opens the history page. Back goes back in navigation when possible,
 * otherwise to the calibration target page.
 */
#nullable enable
using Microsoft.Extensions.Logging;
using ZenviVel.CalibrateWindow;
using ZenviVel.CalibrationTarget;
using ZenviVel.CustomComponent;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.Models;
using ZenviVel.ZenviVelCore;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// Interaction logic for SoftwareCalibrationConfirmPage.xaml
    /// </summary>
    public partial class SoftwareCalibrationConfirmPage : Page
    {
        private ICalibrationData calibrationData;
        private ILogger logger;
        /// <summary>
        /// Ticks once a minute. It is created disabled and started only after a successful
        /// brightness measurement.
        /// </summary>
        private DispatcherTimer warmupTimer;
        private CalibrationControlManager controlManager;
        private CalibrateWindow.CalibrateWindow? calibrateWindow;
        /// <summary>
        /// Stays false until the adjust window returns DialogResult true. Within this page it is
        /// never set back, so every later Next click runs the calibration phase.
        /// </summary>
        private bool isAdjustBrightness = false;

        public SoftwareCalibrationConfirmPage(int currentStep, ICalibrationData calibrationData, CalibrationControlManager controlManager, ILogger logger)
        {
            InitializeComponent();
            this.DataContext = this;
            this.controlManager = controlManager;
            this.calibrationData = calibrationData;
            this.logger = logger;
            StepIndicator.StepsSource = calibrationData.Steps;
            StepIndicator.CurrentStep = currentStep;
            // Counts elapsed ticks (minutes), from 0 up to 30.
            WarmUpTimeProgressBar.Value = 0;
            warmupTimer = new System.Windows.Threading.DispatcherTimer() { Interval = TimeSpan.FromMinutes(1) , IsEnabled = false };
            warmupTimer.Tick += WarmupTimer_Tick;
            // Hidden rather than collapsed, so the panel keeps its layout space before it appears.
            WarmUpTimerStackPanel.Visibility = Visibility.Hidden;
        }

        private void WarmupTimer_Tick(object? sender, EventArgs e)
        {
            // Each tick below 30 adds one and shows the count, for example "( 5 / 30 )" after five
            // ticks. The tick after the value reaches 30 hides the bar, stops the timer and shows
            // the completion image.
            if (WarmUpTimeProgressBar.Value < 30)
            {
                WarmUpTimeProgressBar.Visibility = Visibility.Visible;
                WarmUpTimeProgressBar.Value++;
                WarmupMessageText.Text = $"( {WarmUpTimeProgressBar.Value} / 30 ) min left";
                CompleteWarmupImage.Visibility = Visibility.Hidden;
            }
            else
            {
                WarmUpTimeProgressBar.Visibility = Visibility.Hidden;
                warmupTimer.Stop();
                WarmupMessageText.Text = "Warmup Complete";
                CompleteWarmupImage.Visibility = Visibility.Visible;
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (!isAdjustBrightness)
            {
                if (controlManager.CalibrationControl != null)
                {
                    CalibrateWindow.CalibrateWindow? adjustWindow = new CalibrateWindow.CalibrateWindow(controlManager.CalibrationControl.CurrentDisplay, calibrationData, controlManager, CalibrateWindow.ICalibrationWindow.CalibrateType.AdjustBrightness, controlManager.MessageCenter, logger);
                    adjustWindow.ShowDialog();
                    // A null DialogResult, for a window closed without setting it, counts as
                    // failure, so the next click repeats the brightness phase.
                    isAdjustBrightness = adjustWindow.DialogResult ?? false;

                    if (isAdjustBrightness)
                    {
                        // Loads the completion icon from the application's packed resources.
                        CompleteMeasureBrightnessIcon.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/ProArt/Icons/briveria_PA_icon_brightness_measurement_complete.png"));
                        WarmUpTimerStackPanel.Visibility = Visibility.Visible;
                        warmupTimer?.Start();
                    }

                    // Drops the window reference, forces a full collection and waits for
                    // finalizers. It then collects again to reclaim objects those finalizers
                    // released.
                    adjustWindow = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();

                }
                else
                {
                    // Shown when there is no calibration control. The state stays unchanged, so
                    // Next can be clicked again.
                    MessageDialog messageDialog = new MessageDialog(false, controlManager.MessageCenter)
                    {
                        Title = Resource.string_error,
                        Message = Resource.string_init_environment_failed,
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this)
                    };
                    messageDialog.ShowDialog();
                }
            }
            else
            {
                // Ask user whether they want to skip the countdown and jump to the software calibration
                if (WarmUpTimeProgressBar.Value < 30)
                {
                    // Yes/No dialog with Skip and Wait as its button texts.
                    MessageDialog messageDialog = new MessageDialog(false, controlManager.MessageCenter)
                    {
                        Title = Resource.string_skip_warm_up_timer_title,
                        Message = Resource.string_skip_warm_up_timer_content,
                        ButtonType = MessageBoxButton.YesNo,
                        PositiveText = Resource.string_skip,
                        NegativeText = Resource.string_wait,
                        Owner = Window.GetWindow(this)
                    };
                    messageDialog.ShowDialog();

                    // Only an explicit false (Wait) keeps the user here, with the timer still
                    // running. A null result goes on to calibration.
                    if (messageDialog.DialogResult == false) return;
                }

                if (controlManager.CalibrationControl != null)
                {
                    // Stops the countdown and disables Next, so a second click cannot launch
                    // calibration again.
                    warmupTimer.Stop();
                    NextButton.IsEnabled = false;
                    calibrateWindow = new CalibrateWindow.CalibrateWindow(controlManager.CalibrationControl.CurrentDisplay, calibrationData, controlManager, CalibrateWindow.ICalibrationWindow.CalibrateType.SoftwareCalibration, controlManager.MessageCenter, logger);
                    calibrateWindow.ShowDialog();
                    calibrateWindow = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    // Resources are released once the modal window closes, whatever its outcome,
                    // since no result is checked before going to the history page.
                    controlManager.ReleaseResource();
                    (Window.GetWindow(this) as ZenviVelMainWindow).GoToHistroyPage();
                }
                else
                {
                    MessageDialog messageDialog = new MessageDialog(false, controlManager.MessageCenter)
                    {
                        Title = Resource.string_error,
                        Message = Resource.string_init_environment_failed,
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this)
                    };
                    messageDialog.ShowDialog();
                }
            }

        }

        /// <summary>
        /// Without back history, for example when the page was opened directly, it falls back to
        /// the main window's calibration target page.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            else
            {
                (Window.GetWindow(this) as ZenviVelMainWindow).GoToCalibrationTargetPage();
            }
        }
    }
}
