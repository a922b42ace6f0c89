/*
 * Opens the correlation wizard, showing the monitor's stored last embedded-calibrator date and
 * moving on to the setup page at step 1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;


using Microsoft.Extensions.Logging;
using ZenviVel.ZenviVelCore;
using ZenviVel.CalibrationTarget;
using ZenviVel.Models;
namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// CorrelationStartPage.xaml 的互動邏輯
    /// </summary>
    public partial class CorrelationStartPage : Page
    {
        private ICorrelationData correlationData;
        private CalibrationControlManager controlManager;
        private ILogger logger;

        public CorrelationStartPage(CalibrationControlManager controlManager, ICorrelationData correlationData, ILogger logger)
        {
            InitializeComponent();
            this.controlManager = controlManager;
            this.correlationData = correlationData;
            this.logger = logger;
            // Looked up by model name and serial number; when it is null, the text block keeps the
            // text it was given in XAML.
            DisplayConfigSetting? configSetting = DisplayConfigSetting.GetMonitorSetting(this.correlationData.ModelName, this.correlationData.SerialNumber);

            if (configSetting!=null)
            {
                this.LastCorrelationDateTextBlock.Text = configSetting.EmbeddedCalibratorLastDate;
            }
        }

        private void GoCorrelationButton_Click(object sender, RoutedEventArgs e)
        {
            // Starts at step 1 and hands the same manager, data and logger on to the setup page,
            // which passes them to later steps.
            this.NavigationService.Navigate(new CorrelationSetupMonitorPage(1, correlationData, this.controlManager, this.logger));
        }
    }
}
