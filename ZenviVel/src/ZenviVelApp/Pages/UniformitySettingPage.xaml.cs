/*
 * Calibration step page where the user chooses uniformity correction. Next stores the choice in
 * the user-mode target and moves on to the warm-up step. An embedded calibrator forces the
 * no-uniformity option.
 */
using ZenviVel.Calibrator;
using ZenviVel.CalibrationTarget;
using ZenviVel.DataType;
using ZenviVel.ZenviVelCore;
using Microsoft.Extensions.Logging;
using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.ZenviVelApp.Pages;

public partial class UniformitySettingPage : System.Windows.Controls.Page
{
    private ICalibrationData calibrationData;
    private CalibrationControlManager controlManager;
    private ILogger logger;

    public UniformitySettingPage(int currentStep, ICalibrationData calibrationData, CalibrationControlManager controlManager, ILogger logger)
    {
        InitializeComponent();
        DataContext = this;

        this.calibrationData = calibrationData;
        this.controlManager = controlManager;
        this.logger = logger;

        StepIndicator.StepsSource = calibrationData.Steps;
        StepIndicator.CurrentStep = currentStep;
    }

    private void BackButton_Click(object sender, RoutedEventArgs e)
    {
        if (NavigationService.CanGoBack)
        {
            NavigationService.GoBack();
        }
        else
        {
            if (System.Windows.Window.GetWindow(this) is ZenviVelMainWindow mainWindow)
            {
                mainWindow.GoToCalibrationTargetPage();
            }
        }
    }

    /// <summary>
    /// The choice is only written when a user-mode target exists. If no option is checked, the
    /// earlier UniformityTarget is kept.
    /// </summary>
    private void NextButton_Click(object sender, RoutedEventArgs e)
    {
        if (calibrationData.UserModeTarget != null)
        {
            if (NoUnifomityRadioButton.IsChecked == true)
            {
                // "No uniformity" maps to the factory uniformity setting rather than an empty
                // value.
                calibrationData.UserModeTarget.UniformityTarget = UniformityConfig.Uniformity_Factory;
            }
            else
            {
                if (Uniformity3by3RadioButton.IsChecked == true)
                {
                    calibrationData.UserModeTarget.UniformityTarget = UniformityConfig.Uniformity_3x3;
                }
                else if (Uniformity5by5RadioButton.IsChecked == true)
                {
                    calibrationData.UserModeTarget.UniformityTarget = UniformityConfig.Uniformity_5x5;
                }
            }
        }

        if (NavigationService.CanGoForward)
        {
            NavigationService.GoForward();
        }
        else
        {
            NavigationService.Navigate(new WarmUpPage(StepIndicator.CurrentStep + 1, 
                calibrationData, controlManager, logger));
        }
    }

    /// <summary>
    /// Expects CalibratorParameter to be set by the calibrator connection step. Locks the choice to
    /// the factory setting for embedded sensors.
    /// </summary>
    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        if (calibrationData.CalibratorParameter.InstrumentType is EmbeddedConfig)
        {
            NoUnifomityRadioButton.IsChecked = true;
            NoUnifomityRadioButton.IsEnabled = false;
            AdjustUniformityRadioButton.IsEnabled = false;
        }
        else
        {
            NoUnifomityRadioButton.IsEnabled = true;
            AdjustUniformityRadioButton.IsEnabled = true;
        }
    }
}
