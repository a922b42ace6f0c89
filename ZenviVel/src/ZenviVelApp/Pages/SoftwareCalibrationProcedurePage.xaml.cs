/*
 * Hosts the software calibration steps inside a content frame. The constructor replaces
 * calibrationData.Steps with two step labels, Loaded sends the frame to
 * SoftwareCalibrationTargetPage, and Unloaded releases the shared control manager if it is still
 * initialized.
 */
#nullable enable
using Microsoft.Extensions.Logging;
using ZenviVel.CalibrationTarget;
using ZenviVel.Language;
using ZenviVel.ZenviVelCore;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// Interaction logic for SoftwareCalibrationProcedurePage.xaml
    /// </summary>
    public partial class SoftwareCalibrationProcedurePage : Page
    {
        private ICalibrationData calibrationData;
        private ILogger logger;
        private CalibrationControlManager controlManager;

        public SoftwareCalibrationProcedurePage(ICalibrationData calibrationData, CalibrationControlManager controlManager, ILogger logger)
        {
            InitializeComponent();
            this.calibrationData = calibrationData;
            this.controlManager = controlManager;
            this.logger = logger;

            // The list is replaced on each construction, so step indicators in the hosted pages
            // show exactly these two entries.
            this.calibrationData.Steps = new List<string>
            {
                Resource.string_connect_calibrator,
                Resource.string_measure_brightness,
            };
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every Loaded event, and each run creates a new target page in the frame.
            ContentFrame.Navigate(new SoftwareCalibrationTargetPage(calibrationData, controlManager, logger));
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            logger.LogInformation("SoftwareCalibrationProcedurePage Unloaded");

            // Release the resource when this user control is unloaded.
            if (controlManager.IsInitial)
            {
                // The IsInitial check skips the release when the manager is not initialized, for
                // example after the confirm page has already released it.
                controlManager.ReleaseResource();
            }
        }
    }
}
