/*
 * Connects the selected monitor on a background worker and then moves the calibration wizard
 * forward. The Next click disables both buttons, clears the navigation history, starts
 * connectWorker and shows a wait cursor. DoWork returns true if the monitor is already connected,
 * false if there is no calibration control, and otherwise the result of ConnectMonitor. The
 * completion handler makes the page usable again. On success it stores embedded sensor support,
 * publishes a USB-connected event and navigates to ConnectCalibratorPage with the next step index.
 * On failure it logs the error and shows an error dialog.
 */
#nullable enable
using Microsoft.Extensions.Logging;
using ZenviVel.CalibrateWindow;
using ZenviVel.CalibrationTarget;
using ZenviVel.CustomComponent;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// Interaction logic for SetupMonitorPage.xaml
    /// </summary>
    public partial class SetupMonitorPage : Page
    {
        private ICalibrationData calibrationData;
        private CalibrationControlManager controlManager;
        private ILogger logger;
        /// <summary>
        /// One worker per page, with its handlers wired once in the constructor. Next is disabled
        /// from the click until completion, so the UI cannot call RunWorkerAsync while the worker
        /// is still busy.
        /// </summary>
        BackgroundWorker connectWorker = new BackgroundWorker();

        /// <summary>
        /// currentStep is the index shown on the step indicator; a successful connect hands
        /// currentStep + 1 to the next page.
        /// </summary>
        public SetupMonitorPage(int currentStep, ICalibrationData calibrationData, CalibrationControlManager controlManager, ILogger logger)
        {
            InitializeComponent();
            this.calibrationData = calibrationData;
            this.controlManager = controlManager;
            this.logger = logger;
            connectWorker.DoWork += ConnectWorker_DoWork;
            connectWorker.RunWorkerCompleted += ConnectWorker_RunWorkerCompleted;
            StepIndicator.StepsSource = calibrationData.Steps;
            StepIndicator.CurrentStep = currentStep;
        }

        private void ConnectWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            // Both buttons are re-enabled on every completion, including errors and a false
            // result, because NextButton_Click disabled them.
            NextButton.IsEnabled = true;
            BackButton.IsEnabled = true;
            // Restores the cursor that NextButton_Click set to Wait.
            Mouse.OverrideCursor = Cursors.Arrow;

            // An error or a null result means DoWork threw or never set a result; then no dialog is shown and
            // the page just becomes usable again.
            if (e.Error == null && e.Result != null)
            {
                // DoWork only ever assigns bool values to e.Result, so this cast matches it.
                bool result = (bool)e.Result;

                if (result)
                {
                    int embeddedSensor = 0;
                    int width = 0;
                    int height = 0;

                    // The query fills the three values through ref. Only a successful call with a
                    // positive sensor value overwrites calibrationData. A zero value or a false
                    // return keeps the value already stored.
                    if (controlManager.CalibrationControl.GetEmbeddedSensorSupport(ref embeddedSensor, ref width, ref height))
                    {
                        if (embeddedSensor > 0)
                        {
                            calibrationData.SupportedEmbeddedSensor = embeddedSensor;
                        }
                    }

                    // The event carries the model name as DoWork left it, which may be the
                    // shortened form.
                    controlManager.MessageCenter.Publish(this, new AIOTEventMessage 
                    { 
                        Event = AIOTEventMessage.AIOTEvent.USBConnectted, 
                        ModelName = calibrationData.ModelName,
                        SerialNumber = calibrationData.SerialNumber
                    });

                    // For example, a page on step 1 passes 2 to ConnectCalibratorPage.
                    NavigationService.Navigate(new ConnectCalibratorPage(StepIndicator.CurrentStep + 1, calibrationData, controlManager, logger));
                }
                else
                {
                    logger.LogError($"Connect ProArt Monitor failed : {result}");

                    MessageDialog messageDialog;

                    // One specific error code gets its own message. Any other code is appended to
                    // the generic connection text. If CalibrationControl is null, the comparison
                    // is false and the code prints empty.
                    if (8704 == controlManager.CalibrationControl?.LastError)
                    {
                        messageDialog = new MessageDialog(false, controlManager.MessageCenter)
                        {
                            Title = Resource.string_error,
                            Message = Resource.string_error_8704_description,
                            ButtonType = MessageBoxButton.OK,
                            Owner = Window.GetWindow(this)
                        };
                    }
                    else
                    {
                        messageDialog = new MessageDialog(false, controlManager.MessageCenter)
                        {
                            Title = Resource.string_error,
                            Message = Resource.string_make_sure_connection + $"\nError code : {controlManager.CalibrationControl?.LastError}",
                            ButtonType = MessageBoxButton.OK,
                            Owner = Window.GetWindow(this)
                        };
                    }

                    messageDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread, so it reads and writes only controlManager and
        /// calibrationData and never touches page controls.
        /// </summary>
        private void ConnectWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            // All calls to ConnectMonitor() must go on a background thread (BackgroundWorker)
            // and not on the main UI ("STA") thread.

            if (controlManager.IsConnectMonitor)
            {
                // do nothing, already connected
                e.Result = true;
                return;
            }

            if (controlManager.CalibrationControl == null)
            {
                e.Result = false;
                return;
            }

            // This model name is rewritten in calibrationData itself before connecting. The
            // shorter name therefore persists for the published event and for later pages.
            if (calibrationData.ModelName.Equals("PA32UCDMR-K"))
            {
                calibrationData.ModelName = "PA32UCDMR";
            }

            e.Result = controlManager.CalibrationControl.ConnectMonitor(calibrationData.ModelName, calibrationData.SerialNumber, true);
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            NextButton.IsEnabled = false;
            BackButton.IsEnabled = false;
            // The back history is cleared before the connect starts, so after a successful
            // navigation the journal holds no earlier pages.
            ClearFrame();
            connectWorker.RunWorkerAsync();
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            (Window.GetWindow(this) as ZenviVelMainWindow).GoToCalibrationTargetPage();
        }

        /// <summary>
        /// Empties the back stack of the hosting navigation service. It returns early when there is
        /// neither back nor forward history, and it leaves forward entries untouched.
        /// </summary>
        private void ClearFrame()
        {
            if (!NavigationService.CanGoBack && !NavigationService.CanGoForward) return;

            // RemoveBackEntry returns null once the back stack is empty, which ends the loop.
            for (var entry = NavigationService.RemoveBackEntry(); entry != null; entry = NavigationService.RemoveBackEntry()) { /* NOOP */ };
        }
    }
}
