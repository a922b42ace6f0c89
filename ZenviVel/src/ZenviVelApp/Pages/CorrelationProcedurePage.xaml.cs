/*
 * Hosts the correlation wizard: it builds the shared CorrelationData from the model name and
 * serial number, with three step labels. It also creates the CalibrationControlManager that the
 * inner pages receive. On Loaded it initializes the calibration control for the current display
 * and shows the start page in ContentFrame, or else shows a connection error. On Unloaded it
 * releases the manager, but only if initialization had happened.
 */
using ZenviVel.CalibrationTarget;
using ZenviVel.MessageBroker;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.Calibrator;
using ZenviVel.Models;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// CorrelationProcedurePage.xaml 的互動邏輯
    /// </summary>
    public partial class CorrelationProcedurePage : Page
    {

        private ICorrelationData correlationData;
        private CalibrationControlManager controlManager;
        private ILogger _logger;
        /// <summary>
        /// CorrelationProcedurePage
        /// </summary>
        /// <param name="modelName">model name</param>
        /// <param name="serialNumber">serial number</param>
        public CorrelationProcedurePage(string modelName, string serialNumber, IProArtMessageCenter messageCenter, ILogger logger)
        {
            InitializeComponent();
            correlationData = new CorrelationData()
            {
                ModelName = modelName,
                SerialNumber = serialNumber,

                CorrelationSteps = new List<string>()
                {
                    Resource.string_connect_usb,
                    Resource.string_connect_calibrator,
                    Resource.string_place_calibrator
                }
            };
            // OLED panels are marked as not supporting UC, and every other panel type as
            // supporting it.
            if (DisplaySupportHelper.PanelType.OLED == DisplaySupportHelper.GetPanelType(modelName))
            {
                correlationData.IsSupportUC = false;
            }
            else
            {
                correlationData.IsSupportUC = true;
            }

            _logger = logger;
            // The same manager instance is passed to CorrelationStartPage and keeps the
            // calibration connection for the wizard.
            controlManager = new CalibrationControlManager(messageCenter);
        }

        /// <summary>
        /// ReleaseResource is called only when IsInitial is set, so a failed or skipped
        /// initialization is not released.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _logger.LogInformation("CorrelationProcedurePage Unloaded");
            if (controlManager.IsInitial)
            {
                controlManager.ReleaseResource();
            }
        }

        /// <summary>
        /// If the window is not a ZenviVelMainWindow or reports no display, nothing is initialized
        /// and the frame stays empty.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var currentDisplay = (Window.GetWindow(this) as ZenviVelMainWindow)?.GetCurrentDisplayModel();

            if (currentDisplay != null)
            {
                // The pre-config helper is assigned before InitialCalibrateControl is awaited.
                controlManager.PreConfigHelper = new CalibrationPreConfigHelper(currentDisplay, _logger);
                if ( await controlManager.InitialCalibrateControl(currentDisplay, _logger, 5000, true, false, "CalibrationProcedurePage_Loaded") )
                {
                    ContentFrame.Navigate(new CorrelationStartPage(controlManager, correlationData, _logger));
                }
                else
                {
                    MessageDialog dialog = new MessageDialog(false, controlManager.MessageCenter)
                    {
                        Title = Resource.string_error,
                        Message = Resource.string_make_sure_connection,
                        Owner = Window.GetWindow(this),
                        ButtonType = MessageBoxButton.OK
                    };
                    dialog.ShowDialog();
                }
            }
        }
    }
}
