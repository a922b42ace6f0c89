/*
 * Connects to the monitor during the correlation wizard before the user moves on to the calibrator
 * step. When there is no forward history, Next checks that the main window has a current display
 * model. It then disables itself, shows a wait cursor and runs the connect on a BackgroundWorker.
 * The worker returns true if the manager already reports a connected monitor, false when there is
 * no calibration control, and otherwise the result of ConnectMonitor. On completion the page
 * either publishes a USB-connected message and navigates to the next step, or shows and logs an
 * error chosen by LastError.
 */
using DotNetMonitorInfoCLR;
using Microsoft.Extensions.Logging;
using ZenviVel.ZenviVelCore;
using ZenviVel.MessageBroker;
using ZenviVel.CalibrationTarget;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using ZenviVel.Models;
using ZenviVel.Dialogs;
using ZenviVel.Language;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// CorrelationSetupMonitorPage.xaml 的互動邏輯
    /// </summary>
    public partial class CorrelationSetupMonitorPage : Page
    {
        /// <summary>
        /// Created once per page and wired in the constructor; Next is disabled before
        /// RunWorkerAsync, so the worker is not started again while it is still busy.
        /// </summary>
        private BackgroundWorker connectWorker = new BackgroundWorker();

        private ICorrelationData correlationData;
        private CalibrationControlManager controlManager;
        private ILogger logger;

        public CorrelationSetupMonitorPage(int currentStep, ICorrelationData correlationData, CalibrationControlManager controlManager, ILogger logger)
        {
            InitializeComponent();
            this.correlationData = correlationData;
            this.controlManager = controlManager;
            this.logger = logger;

            // The indicator shows the correlation steps with currentStep marked; the start page
            // passes 1 and a successful connect passes CurrentStep + 1, so step 1 leads to 2.
            this.StepIndicator.StepsSource = correlationData.CorrelationSteps;

            this.StepIndicator.CurrentStep = currentStep;

            connectWorker.DoWork += ConnectWorker_DoWork;
            connectWorker.RunWorkerCompleted += ConnectWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Runs on the UI thread that started the worker, which is why it can touch NextButton, the
        /// cursor and the dialogs directly.
        /// </summary>
        private void ConnectWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            // Restored before the result is checked, so the page is usable again after success,
            // failure or an exception.
            NextButton.IsEnabled = true;
            Mouse.OverrideCursor = Cursors.Arrow;
            // Result is not read if DoWork threw; in that case nothing is shown or logged and the
            // page just becomes usable again.
            if (e.Error == null && e.Result != null)
            {
                // DoWork always stores a bool here, so the cast matches the value it set.
                if ((bool)e.Result)
                {
                    // Published before navigating, so subscribers learn which model and serial
                    // number are now connected.
                    controlManager.MessageCenter.Publish(this,
                      new AIOTEventMessage()
                      {
                          Event = AIOTEventMessage.AIOTEvent.USBConnectted,
                          ModelName = correlationData.ModelName,
                          SerialNumber = correlationData.SerialNumber
                      });

                    NavigationService.Navigate(new CorrelationConnectCalibratorPage(this.StepIndicator.CurrentStep + 1, correlationData, controlManager, logger));
                }
                else
                {
                    MessageDialog showDialog;
                    // Error 8704 has its own description; when CalibrationControl is null,
                    // LastError is null, the comparison is false and the generic message is used.
                    if (8704 == controlManager.CalibrationControl?.LastError)
                    {
                        showDialog = new MessageDialog(false, controlManager.MessageCenter)
                        {
                            Title = Resource.string_error,
                            Message = Resource.string_error_8704_description,
                            ButtonType = MessageBoxButton.OK,
                            Owner = Window.GetWindow(this)
                        };
                    }
                    else
                    {
                        // The generic message appends the raw code; a null CalibrationControl
                        // leaves the code text empty.
                        showDialog = new MessageDialog(false, controlManager.MessageCenter)
                        {
                            Title = Resource.string_error,
                            Message = Resource.string_make_sure_connection + $"\nError code : {controlManager.CalibrationControl?.LastError}",
                            ButtonType = MessageBoxButton.OK,
                            Owner = Window.GetWindow(this)
                        };
                    }

                    showDialog.ShowDialog();

                    // ShowDialog blocks, so the failure is logged only after the user closes the
                    // dialog.
                    this.logger.LogError("Connect ProArt Monitor failed : {ConnectResult}", controlManager.CalibrationControl?.LastError);
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread and reads only the manager and the correlation data, not UI
        /// elements.
        /// </summary>
        private void ConnectWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            // An already-connected monitor skips ConnectMonitor and counts as success.
            if (controlManager.IsConnectMonitor)
            {
                e.Result = true;
            }
            else
            {
                if (controlManager.CalibrationControl == null)
                {
                    e.Result = false;
                }
                else
                    e.Result = controlManager.CalibrationControl.ConnectMonitor(correlationData.ModelName, correlationData.SerialNumber, true);
            }
        }

        /// <summary>
        /// GoForward reuses a page already in the journal, for example after the user came back
        /// from the calibrator page, so no new connect is made.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoForward)
            {
                NavigationService.GoForward();
            }
            else
            {
                NextButton.IsEnabled = false;
                // Only the presence of a display model is checked; the result is null when the
                // page is not hosted in a ZenviVelMainWindow.
                IDisplayModel? display = (Window.GetWindow(this) as ZenviVelMainWindow)?.GetCurrentDisplayModel();
                if (display == null)
                {
                    MessageDialog showDialog = new MessageDialog(false, controlManager.MessageCenter)
                    {
                        Title = Resource.string_error,
                        Message = Resource.string_make_sure_connection + $"\nError code : {controlManager.CalibrationControl?.LastError}",
                        ButtonType = MessageBoxButton.OK,
                    };
                    showDialog.ShowDialog();
                }
                else
                {
                    // The wait cursor set here is reset to Arrow by RunWorkerCompleted.
                    connectWorker.RunWorkerAsync();
                    Mouse.OverrideCursor = Cursors.Wait;
                }
            }
        }
    }
}
