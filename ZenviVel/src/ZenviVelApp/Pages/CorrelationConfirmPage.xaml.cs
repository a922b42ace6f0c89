/*
 * Final confirmation step of the correlation flow. Back returns through the journal or goes to the
 * correlation start page. Next runs the calibrate window modally in correlation mode and releases
 * the controller's resources once that window closes. If no main window is found, Next does
 * nothing; otherwise it returns to the calibration target page whatever the outcome.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.CalibrateWindow;
using ZenviVel.CalibrationTarget;
using ZenviVel.Models;
using ZenviVel.ZenviVelCore;
using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// CorrelationConfirmPage.xaml 的互動邏輯
    /// </summary>
    public partial class CorrelationConfirmPage : Page
    {
        private ICorrelationData correlationData;
        private CalibrationControlManager controlManager;
        private Microsoft.Extensions.Logging.ILogger logger;

        /// <summary>
        /// The step index only positions the indicator over the correlation steps.
        /// </summary>
        public CorrelationConfirmPage(int currentStep, ICorrelationData correlationData, CalibrationControlManager controlManager, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            DataContext = this;
            this.correlationData = correlationData;
            this.controlManager = controlManager;
            this.logger = logger;

            StepIndicator.StepsSource = correlationData.CorrelationSteps;
            StepIndicator.CurrentStep = currentStep;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
                return;
            }

            var window = Window.GetWindow(this) as ZenviVelMainWindow;
            window?.GoToCorrelationStartPage();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = Window.GetWindow(this) as ZenviVelMainWindow;
            if (mainWindow != null)
            {
                // Only a Result of 0 counts as success. In that case the monitor's embedded
                // calibrator date is set to today's short date in the current culture and saved.
                // When no stored setting exists for this model and serial number, nothing is
                // written.
                var calibrateWindow = new CalibrateWindow.CalibrateWindow(mainWindow.GetCurrentDisplayModel(),
                correlationData, controlManager, ICalibrationWindow.CalibrateType.Correlation, mainWindow.MessageCenter, logger);
                calibrateWindow.ShowDialog();
                controlManager.ReleaseResource();
                if (calibrateWindow.Result == 0)
                {
                    var  monitor  = DisplayConfigSetting.GetMonitorSetting(correlationData.ModelName, correlationData.SerialNumber);
                    if(monitor != null)
                    {
                        monitor.EmbeddedCalibratorLastDate = DateTime.Now.ToShortDateString() ?? "";
                        monitor.SaveMonitorModel(logger);
                    }
                }
                mainWindow.GoToCalibrationTargetPage();
            }
        }
    }
}
