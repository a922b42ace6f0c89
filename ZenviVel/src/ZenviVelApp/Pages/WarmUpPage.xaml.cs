/*
 * Runs the warm-up step of calibration. The page shows the step indicator for the calibration
 * data, and Next opens a modal CalibrateWindow, either for warm-up or, when warm-up is skipped,
 * directly for calibrating. After warm-up the page goes to ConfirmCalibrationPage, or back to the
 * calibration target page when the dialog result is false. After calibrating, it releases the
 * control manager's resources and goes to the history page. The calibration data, control manager
 * and logger from the constructor are passed on to each CalibrateWindow and to
 * ConfirmCalibrationPage.
 */
using ZenviVel.CalibrateWindow;
using ZenviVel.CalibrationTarget;
using ZenviVel.CustomComponent;
using ZenviVel.ZenviVelCore;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using static ZenviVel.CalibrateWindow.ICalibrationWindow;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// WarmUpPage.xaml 的互動邏輯
    /// </summary>
    public partial class WarmUpPage : Page
    {
        private ICalibrationData calibrationData;
        private CalibrationControlManager controlManager;
        /// <summary>
        /// Holds the window only on the skip-warm-up path; the warm-up path uses a local variable
        /// of the same name instead.
        /// </summary>
        private CalibrateWindow.CalibrateWindow calibrateWindow;
        private Microsoft.Extensions.Logging.ILogger logger;

        // 修改建構函式，接受 ICalibrationData
        public WarmUpPage(int currentStep, ICalibrationData calibrationData, CalibrationControlManager controlManager, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            this.calibrationData = calibrationData;
            this.controlManager = controlManager;
            this.logger = logger;

            

            // 更新 StepIndicator 的步驟資料源
            StepIndicator.StepsSource = calibrationData.Steps;
            // The step number is kept on the indicator and read back from it when moving on to
            // ConfirmCalibrationPage.
            StepIndicator.CurrentStep = currentStep;
        }




        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // Kept disabled while ShowDialog blocks until the window closes, and re-enabled at the
            // end of the handler.
            NextButton.IsEnabled = false;
            // 導覽至校正頁面
            if (Window.GetWindow(this) is ZenviVelMainWindow mainWindow)
            {
                // IsChecked is a nullable bool, so only an explicit false runs warm-up; a null
                // state takes the skip path.
                if (SkipWarmupRadioButton.IsChecked == false)
                {
                    CalibrateWindow.CalibrateWindow calibrateWindow = new CalibrateWindow.CalibrateWindow(mainWindow.GetCurrentDisplayModel(), calibrationData, controlManager, CalibrateType.WarmUp, mainWindow.MessageCenter, logger);

                    //當 isdialog 為 true 時，會顯示視窗，並等待使用者操作
                    calibrateWindow.ShowDialog();

                    try
                    {
                        // Any result other than false, including null, moves on to
                        // ConfirmCalibrationPage with the same step.
                        if (calibrateWindow.DialogResult == false)
                        {
                            ((ZenviVelMainWindow)Window.GetWindow(this)).GoToCalibrationTargetPage();
                        }
                        else
                        {
                            this.NavigationService.Navigate(new ConfirmCalibrationPage(StepIndicator.CurrentStep, calibrationData, controlManager, logger));
                        }
                    }
                    finally
                    {
                        // 確保視窗關閉後釋放資源
                        calibrateWindow = null;
                        // Collects, waits for pending finalizers, then collects again, so objects
                        // released by finalizers are reclaimed as well.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                    }
                    
                }
                else
                {
                    calibrateWindow = new CalibrateWindow.CalibrateWindow(mainWindow.GetCurrentDisplayModel(),calibrationData, controlManager, CalibrateType.Calibrating, mainWindow.MessageCenter, logger);
                    // 當 isdialog 為 true 時，會顯示視窗，並等待使用者操作
                    calibrateWindow.ShowDialog();

                    // Runs after the dialog closes, whatever its result, and before leaving for
                    // the history page.
                    controlManager.ReleaseResource();
                    calibrateWindow = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();

                    ((ZenviVelMainWindow)Window.GetWindow(this)).GoToHistroyPage();
                }
                
            }

           

            NextButton.IsEnabled = true;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // When the navigation journal has no earlier entry, the page falls back to the main
            // window's calibration target page.
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
            else
            {
                ((ZenviVelMainWindow)Window.GetWindow(this)).GoToCalibrationTargetPage();
            }
        }
    }
}
