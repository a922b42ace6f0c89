/*
 * Starts the software calibration flow for one display. It builds a local CalibrationData from the
 * display's model and serial number and a new CalibrationControlManager. Next publishes a
 * dialog-filter-on message, initializes the calibration control, then calls
 * SoftwareConnectMonitor. If either step fails, it releases resources, shows a system-busy dialog,
 * turns the filter off and re-enables Next. On success it turns the filter off and navigates to
 * SoftwareCalibrationProcedurePage, handing over both the data and the manager.
 */
#nullable enable
using Microsoft.Extensions.Logging;
using ZenviVel.CalibrationTarget;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// Interaction logic for SoftwareCalibrationIntroPage.xaml
    /// </summary>
    public partial class SoftwareCalibrationIntroPage : Page
    {
        private ICalibrationData calibrationData;
        private CalibrationControlManager controlManager;
        private IDisplayModel currentDisplay;
        private IProArtMessageCenter messageCenter;
        private ILogger logger;

        public SoftwareCalibrationIntroPage(IDisplayModel currentDisplay, IProArtMessageCenter messageCenter, ILogger logger)
        {
            InitializeComponent();

            // The Steps list is not set here; SoftwareCalibrationProcedurePage fills it.
            calibrationData = new CalibrationData
            {
                ModelName = currentDisplay.ModelName,
                SerialNumber = currentDisplay.SerialNumber,
                Source = DataType.AppointmentSource.Local,
            };

            this.currentDisplay = currentDisplay;
            this.messageCenter = messageCenter;
            this.logger = logger;
            // Each page instance owns a fresh manager. Later pages receive this same instance and
            // release it.
            controlManager = new CalibrationControlManager(messageCenter);
        }

        /// <summary>
        /// async void because it is an event handler. Next stays disabled across the await, so a
        /// second click cannot start a parallel initialization.
        /// </summary>
        private async void NextButton_Click(object sender, RoutedEventArgs e)
        {
            NextButton.IsEnabled = false;
            // Each exit path publishes the matching DialogFilterMessage(false, ...), so the filter
            // is never left on.
            controlManager.MessageCenter.Publish(this, new DialogFilterMessage(true, "", true));
            // init
            controlManager.PreConfigHelper = new CalibrationPreConfigHelper(currentDisplay, logger);
            bool init = await controlManager.InitialCalibrateControl(currentDisplay, logger, 5000, true, false, "SoftwareCalibrationIntroPage_NextButtonClick");

            if (!init)
            {
                controlManager.ReleaseResource();
                MessageDialog dialog = new MessageDialog(false, null)
                {
                    Title = Resource.string_error,
                    Message = Resource.string_system_busy,
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
                controlManager.MessageCenter.Publish(this, new DialogFilterMessage(false, "", false));
                NextButton.IsEnabled = true;
                return;
            }

            // connect
            bool conn = controlManager.CalibrationControl.SoftwareConnectMonitor();

            // On a failed connect resources are released here; a later Next click starts a
            // fresh initialization.
            if (!conn)
            {
                controlManager.ReleaseResource();
                MessageDialog dialog = new MessageDialog(false, null)
                {
                    Title = Resource.string_error,
                    Message = Resource.string_system_busy,
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
                controlManager.MessageCenter.Publish(this, new DialogFilterMessage(false, "", false));
                NextButton.IsEnabled = true;
                return;
            }

            // The filter is turned off before navigating, matching the failure paths.
            controlManager.MessageCenter.Publish(this, new DialogFilterMessage(false, "", false));
            NavigationService.Navigate(new SoftwareCalibrationProcedurePage(calibrationData, controlManager, logger));
        }
    }
}
