/*
 * Hosts the calibration run: when loaded it prepares the calibration control for the current
 * display and shows the first setup step in its inner frame. The CalibrationControlManager built
 * in the constructor is shared with SetupMonitorPage, gets a CalibrationPreConfigHelper before
 * InitialCalibrateControl is awaited, and is released on unload when it reports IsInitial. A
 * failed setup ends at the history page after an error dialog.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// CalibrationProcedurePage.xaml 的互動邏輯
    /// </summary>
    public partial class CalibrationProcedurePage : Page
    {
        private CalibrationTarget.ICalibrationData calibrationData;
        private Microsoft.Extensions.Logging.ILogger logger;
        /// <summary>
        /// Built from the message center passed in; its MessageCenter also carries the dialog
        /// filter messages and is given to the dialogs.
        /// </summary>
        private CalibrationControlManager controlManager;

        public CalibrationProcedurePage(CalibrationTarget.ICalibrationData calibrationData, IProArtMessageCenter messageCenter, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            this.calibrationData = calibrationData;
            this.controlManager = new CalibrationControlManager(messageCenter);
            this.logger = logger;
        }

        /// <summary>
        /// The dialog filter is switched on before setup and off afterwards, also when no display
        /// is selected.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Null when the page is not inside a ZenviVelMainWindow, in which case no setup or
            // navigation takes place.
            var currentDisplay = (Window.GetWindow(this) as ZenviVelMainWindow)?.GetCurrentDisplayModel();

            controlManager.MessageCenter.Publish(this, new DialogFilterMessage(true, null, true));
            if (currentDisplay is not null)
            {
                controlManager.PreConfigHelper = new CalibrationPreConfigHelper(currentDisplay, logger);
                // 初始化校正軟體狀態
                bool isSucceed = await controlManager.InitialCalibrateControl(currentDisplay, logger, 5000, true, false, "CalibrationProcedurePage_Loaded");
                if (isSucceed)
                {
                    // The notice is modal, so the first setup page opens only after the user
                    // closes it.
                    if (controlManager.IsBlackScreenFlag == true)
                    {
                        var dialog = new MessageDialog(false, controlManager.MessageCenter)
                        {
                            Title = Resource.string_notice,
                            Message = Resource.string_preconfig_indicator,
                            Owner = Window.GetWindow(this),
                            ButtonType = MessageBoxButton.OK
                        };
                        dialog.ShowDialog();
                    }
                    // Setup starts at step 1 with the same controlManager, so later steps share
                    // its state.
                    ContentFrame.Navigate(new SetupMonitorPage(1, calibrationData, controlManager, logger));
                }
                else
                {
                    var dialog = new MessageDialog(false, controlManager.MessageCenter)
                    {
                        Title = Resource.string_error,
                        Message = Resource.string_make_sure_connection,
                        Owner = Window.GetWindow(this),
                        ButtonType = MessageBoxButton.OK
                    };
                    dialog.ShowDialog();
                    (Window.GetWindow(this) as ZenviVelMainWindow).GoToHistroyPage();
                }
            }
            controlManager.MessageCenter.Publish<DialogFilterMessage>(this, new DialogFilterMessage(false, null, false));
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            logger.LogInformation(nameof(CalibrationProcedurePage) + " Unloaded");
            // Release runs only when the manager reports IsInitial.
            if (controlManager.IsInitial)
                controlManager.ReleaseResource();
        }
    }
}
