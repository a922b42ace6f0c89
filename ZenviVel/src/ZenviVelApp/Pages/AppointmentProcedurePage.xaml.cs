/*
 * Hosts the appointment setup steps in a frame, all of them sharing one AppointmentFlowData and
 * one CalibrationControlManager. The constructor fills the flow data with the appointment and five
 * step titles. On Loaded the calibration control is initialized for the main window's current
 * display; on success a background worker connects the monitor and records embedded-sensor support
 * before the frame moves to the connect-calibrator page as step 1. Without a display, or when
 * initialization fails, the frame goes to that page directly. Unloaded releases the manager's
 * resources.
 */
using ZenviVel.Models;
using ZenviVel.MessageBroker;
using ZenviVel.ZenviVelCore;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Extensions.Logging;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// AppointmentProcedurePage.xaml 的交互逻辑
    /// </summary>
    public partial class AppointmentProcedurePage : Page
    {
        private ILogger logger;
        private IProArtMessageCenter messageCenter;
        private CalibrationControlManager controlManager;
        private BackgroundWorker initialWorker;
        /// <summary>
        /// Passed to every step page, so later steps see the appointment, the step titles and the
        /// sensor support found here.
        /// </summary>
        private AppointmentFlowData appointmentFlowData;

        public AppointmentProcedurePage(Appointment.AppointmentData appointmentData, IProArtMessageCenter messageCenter, ILogger logger)
        {
            InitializeComponent();

            this.appointmentFlowData = new AppointmentFlowData();
            this.appointmentFlowData.AppointmentData = appointmentData;
            // The step titles in order; step pages show them in their step indicator, and the
            // connect-calibrator page is started as step 1.
            this.appointmentFlowData.AppointmentSteps = new List<string>() {
                    ZenviVel.Language.Resource.string_connect_calibrator,
                    ZenviVel.Language.Resource.string_set_an_appointment,
                    ZenviVel.Language.Resource.string_set_reminder,
                    ZenviVel.Language.Resource.string_monitor_warm_up,
                    ZenviVel.Language.Resource.string_confirmation
            };

            this.logger = logger;
            this.messageCenter = messageCenter;
            this.controlManager = new CalibrationControlManager(messageCenter);

            initialWorker = new BackgroundWorker();
            initialWorker.DoWork += _backgroundWorker_DoWork;
            initialWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
        }

        private void _backgroundWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted is raised on the UI thread that called RunWorkerAsync in
            // Page_Loaded, so the frame can be navigated here. This happens whatever the outcome
            // of DoWork.
            ContentFrame.Navigate(new AppointmentConnectCalibratorPage(1, appointmentFlowData, controlManager, messageCenter, logger));
        }

        private void _backgroundWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            if (e.Argument is IDisplayModel currentDisplay)
            {
                // The null-conditional call gives null when there is no calibration control, and
                // only a true result goes on to the sensor query.
                var flag = controlManager.CalibrationControl?.ConnectMonitor(currentDisplay.ModelName, currentDisplay.SerialNumber, true);
                if (flag == true)
                {
                    int supportedEmbeddedSensor = 0;
                    int embeddedSensorVersion = 0;
                    int result = 0;


                    // Only supportedEmbeddedSensor is copied into the flow data, and only when the
                    // query returns true; otherwise the flow data keeps its earlier value.
                    if (controlManager.CalibrationControl.GetEmbeddedSensorSupport(ref supportedEmbeddedSensor, ref embeddedSensorVersion, ref result))
                    {
                        appointmentFlowData.SupportedEmbeddedSensor = supportedEmbeddedSensor;
                    }

                }

            }

        }

        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The display is null when the page is not hosted in a ZenviVelMainWindow or that
            // window has no current display.
            var currentDisplay = (Window.GetWindow(this) as ZenviVelMainWindow)?.GetCurrentDisplayModel();
            if (currentDisplay != null)
            {
                var initFlag = false;
                // Initialization is awaited first, because the worker relies on the calibration
                // control that this call sets up.
                initFlag = await controlManager.InitialCalibrateControl(currentDisplay, logger, 5000, false, false, "AppointmentProcedurePage_Loaded");
                if (initFlag)
                {
                    initialWorker.RunWorkerAsync(currentDisplay);
                }
                else
                {
                    ContentFrame.Navigate(new AppointmentConnectCalibratorPage(1, appointmentFlowData, controlManager, messageCenter, logger));
                }
            }
            else
            {
                ContentFrame.Navigate(new AppointmentConnectCalibratorPage(1, appointmentFlowData, controlManager, messageCenter, logger));
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            logger.LogInformation("AppointmentProcedurePage Unload");
            // Resources are released when the whole procedure page unloads, not when individual
            // step pages change.
            controlManager.ReleaseResource();
        }
    }
}
