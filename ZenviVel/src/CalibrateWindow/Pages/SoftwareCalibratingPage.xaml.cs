/*
 * Runs a software display calibration on this page, then validates it. Start launches a background
 * worker that clears any earlier temporary ICC profile and calls StartCalibration on the
 * calibration control. The control draws patches through the callbacks stored in _apiInterface,
 * and each callback marshals onto the UI thread with Dispatcher.Invoke. If calibration reports no
 * error, the completion handler installs the generated profile, associates it with the current
 * display and enables it. It then starts a second worker that runs StartValidation. The outcome is
 * shown in a report dialog and passed to the window through CalibrationProcessEnd.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Calibrator;
using ZenviVel.CalibrationTarget;
using ZenviVel.Extensions;
using ZenviVel.Language;
using ZenviVel.Models;
using ZenviVel.Plugin;
using ZenviVel.ZenviVelCore;
using ZenviVel.Report;
using ZenviVel.Utilities;
using PelneZaHelper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ZenviVel.CalibrateWindow.Pages
{
    /// <summary>
    /// SoftwareCalibratingPage.xaml 的互動邏輯
    /// </summary>
    public partial class SoftwareCalibratingPage : Page
    {
        /// <summary>
        /// The same data object is handed to both StartCalibration and StartValidation.
        /// </summary>
        private ICalibrationData _calibrationData;
        private Microsoft.Extensions.Logging.ILogger _logger;
        /// <summary>
        /// Callback table given to the calibration control. Its delegates are the private
        /// set/show/close methods of this page, so the control can drive the on-screen pattern from
        /// its worker thread.
        /// </summary>
        private ZenviVelInterface _apiInterface;
        /// <summary>
        /// Calibration worker. Its completion handler is the only place the validation worker is
        /// started.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _swCalWorker;
        private System.ComponentModel.BackgroundWorker _swValWorker;
        private ICalibrationWindow _calibrationWindow;
        private ICalibrationControl _calibrationControl;

        /// <summary>
        /// The brushes are assigned once in the constructor and later recoloured in place by the
        /// callbacks, so BaseGrid and ColorPattern update without being reassigned.
        /// </summary>
        private SolidColorBrush _backgroundBrush = new SolidColorBrush(Color.FromRgb(17, 17, 18));
        private SolidColorBrush _patternBrush = new SolidColorBrush(Color.FromRgb(52, 56, 66));
        /// <summary>
        /// Written on the calibration worker thread from LastError and read by the completion
        /// handler. An exception from DoWork overwrites it with the exception's HResult. Any
        /// nonzero value ends the process before a profile is installed.
        /// </summary>
        private int _errorCode = 0;
        /// <summary>
        /// When true, Page_Loaded starts calibration itself as if Start had been clicked.
        /// </summary>
        private bool _autoStart = false;

        /// <summary>
        /// Device pixels per layout unit, taken from TransformToDevice.M11 in Page_Loaded. At 150%
        /// scaling it is 1.5, so 300 device pixels become 200 units. It stays 1 until the page has
        /// loaded.
        /// </summary>
        public double _scalingFactor { get; set; } = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="SoftwareCalibratingPage"/> class.
        /// </summary>
        /// <param name="calibrationWindow">The calibration window.</param>
        /// <param name="calibrationData">The calibration data.</param>
        /// <param name="calibrationControl">The calibration control.</param>
        /// <param name="logger">The logger.</param>
        public SoftwareCalibratingPage(ICalibrationWindow calibrationWindow, ICalibrationData calibrationData, ICalibrationControl calibrationControl, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            BaseGrid.Background = _backgroundBrush;
            ColorPattern.Foreground = _patternBrush;

            _calibrationWindow = calibrationWindow;
            _calibrationControl = calibrationControl;
            _calibrationData = calibrationData;
            _logger = logger;

            _swCalWorker = new System.ComponentModel.BackgroundWorker();
            _swCalWorker.DoWork += _swCalWorker_DoWork;
            _swCalWorker.RunWorkerCompleted += _swCalWorker_RunWorkerCompleted;
            _swValWorker = new System.ComponentModel.BackgroundWorker();
            _swValWorker.WorkerSupportsCancellation = true;
            _swValWorker.DoWork += _swValWorker_DoWork;
            _swValWorker.RunWorkerCompleted += _swValWorker_RunWorkerCompleted;

            _calibrationData = calibrationData;

            // The control only reaches this page through these delegates. Changing their
            // signatures or return values changes what the calibration code receives.
            _apiInterface = new ZenviVelInterface();
            _apiInterface.SetPatternBackgroud = setPatternBackground;
            _apiInterface.SetPatternPosition = setPatternPosition;
            _apiInterface.ShowColorPattern = showColorPattern;
            _apiInterface.ShowInstrumentAlignFrame = showInstrumentAlignFrame;
            _apiInterface.ShowMessage = showMessage;
            _apiInterface.ClosePattern = closePattern;
            _apiInterface.SetSensorPatternPosition = setSensorPatternPosition;

            _calibrationWindow.MessageCenter.Publish(
                    this,
                    new MessageBroker.DialogFilterMessage(true, Resource.string_calibrating));

            // An embedded sensor needs different placement instructions than an external
            // instrument.
            if (calibrationData.CalibratorParameter.InstrumentType is EmbeddedConfig)
            {
                CalibratorMessage.Text = Resource.string_embedded_sensor_place_indicator;
            }

            if (calibrationData.CalibratorParameter.InstrumentType is MCA02Config)
            {
                // This MCA02 hint is cleared again in StartButton_Click before the pattern is
                // drawn.
                ColorPattern.ShowMCA02 = true;
            }
        }

        private void _swValWorker_RunWorkerCompleted(object? sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The window stops being topmost before the report dialog is opened over it.
            Window.GetWindow(this).Topmost = false;
            // A thrown exception, a null result, or a result of any other type falls to the
            // failure branch, which reports the control's LastError.
            if (e.Error == null && e.Result is CalibrationResult result)
            {
                List<CalibrationResult> calibrationResults = new List<CalibrationResult>();
                calibrationResults.Add(result);
                ReportViewerDialog dlg = new ReportViewerDialog(calibrationResults, _calibrationControl,
                                                                _logger, false, _calibrationWindow.MessageCenter, null);
                dlg.Owner = Window.GetWindow(this);
                dlg.ShowDialog();

                // Only an explicit false removes the profile. DialogResult is a nullable bool, so
                // null compares unequal to false and reports 0 just like true.
                if (dlg.DialogResult == false)
                {
                    // This path must match the one used to install the profile in the calibration
                    // completion handler and to clear it in _swCalWorker_DoWork.
                    string tempProfilePath = Path.Combine(FileHelper.SoftwareCalTempPath, "iccProfile.icm");
                    WcsHelper.RemoveAssociateDisplay("iccProfile.icm", _calibrationControl.CurrentDisplay.DeviceName);
                    if (!WcsHelper.UnInstallIccProfile(tempProfilePath))
                    {
                        // The last Win32 error is read immediately after the failed call, before
                        // another call can overwrite it. That value is the code reported to the
                        // window.
                        var errorCode = Marshal.GetLastWin32Error();
                        _logger.LogError("Uninstall Icc Profile failed. ErrorCode: {ErrorCode}", errorCode);
                        _calibrationWindow.CalibrationProcessEnd(errorCode);
                    }
                    else
                    {
                        // Code 1 reports that the profile was removed successfully after the
                        // report was declined.
                        _calibrationWindow.CalibrationProcessEnd(1);
                    }
                }
                else
                {
                    _calibrationWindow.CalibrationProcessEnd(0);
                }
            }
            else
            {
                _logger.LogError("Validation failed");
                _calibrationWindow.CalibrationProcessEnd(_calibrationControl.LastError);
            }
        }

        private void _swValWorker_DoWork(object? sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on the worker thread. Drawing requests from the control come back through
            // _apiInterface and block here until the UI thread has applied them.
            e.Result = _calibrationControl.StartValidation(_calibrationData, _apiInterface);
        }

        /// <summary>
        /// Runs on the UI thread. Because it is async void, the awaits below keep the UI responsive
        /// during the delay and profile switch.
        /// </summary>
        private async void _swCalWorker_RunWorkerCompleted(object? sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            _logger.LogTrace("SoftwareCalibration complete");
            // Example: LastError is 0 and no exception occurred, so _errorCode stays 0 and the
            // profile steps run. An exception with HResult 0x80004005 ends the process with that
            // value instead.
            if (e.Error != null)
            {
                _logger.LogError(e.Error, "SoftwareCalibration failed");
                _errorCode = e.Error.HResult;
            }

            if (_errorCode != 0)
            {
                _calibrationWindow.CalibrationProcessEnd(_errorCode);
                return;
            }

            var result = false;

            // Publishes DisplaySettingChanged as false before the profile is changed. It is
            // published as true only after every step succeeds; the early returns below leave the
            // last published state at false.
            _calibrationWindow.MessageCenter.Publish(
                this,
                new MessageBroker.EventHandlerControlMessage(MessageBroker.EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, false));

            string tempProfilePath = Path.Combine(FileHelper.SoftwareCalTempPath, "iccProfile.icm");
            // Installs the profile file that the calibration wrote to the software-calibration
            // temp folder.
            if (!WcsHelper.InstallIccProfile(tempProfilePath))
            {
                var errorCode = Marshal.GetLastWin32Error();
                _logger.LogError("Install Icc Profile failed. ErrorCode: {ErrorCode}", errorCode);
                _calibrationWindow.CalibrationProcessEnd(errorCode); // it failed
                return;
            }

            WcsHelper.SendUpdateMessage();
            // Waits 10 seconds after the update message before associating the profile with the
            // display. The await frees the UI thread during the wait.
            await Task.Delay(10000);
            if (!WcsHelper.AssociateDisplay("iccProfile.icm", _calibrationControl.CurrentDisplay.DeviceName))
            {
                var errorCode = Marshal.GetLastWin32Error(); // it failed
                _logger.LogError("AssociateDisplay failed. ErrorCode: {ErrorCode}", errorCode);
                _calibrationWindow.CalibrationProcessEnd(errorCode);
                return;
            }

            // The boolean result is also what gets logged as ErrorCode. The window receives the
            // fixed code -100 for this failure.
            result = await WcsHelper.SetUserDeviceProfile(_calibrationControl.CurrentDisplay.DeviceName, true);
            if (result == false)
            {
                _logger.LogError("EnableDeviceProfile [{Status}] failed: {ErrorCode}", true, result);
                _calibrationWindow.CalibrationProcessEnd(-100);
                return;
            }

            _calibrationWindow.MessageCenter.Publish(
                this,
                new MessageBroker.EventHandlerControlMessage(MessageBroker.EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, true));

            // Validation starts only once the new profile is installed, associated and enabled, so
            // it measures the corrected output.
            _swValWorker.RunWorkerAsync();
        }

        private void _swCalWorker_DoWork(object? sender, System.ComponentModel.DoWorkEventArgs e)
        {
            _logger.LogTrace("SoftwareClibration start");
            string tempProfilePath = Path.Combine(FileHelper.SoftwareCalTempPath, "iccProfile.icm");
            // Removes the association and the installation left by any previous run. The uninstall
            // result is ignored, so a missing profile does not stop calibration.
            WcsHelper.RemoveAssociateDisplay("iccProfile.icm", _calibrationControl.CurrentDisplay.DeviceName);
            WcsHelper.UnInstallIccProfile(tempProfilePath);
            // Blocks this worker until calibration ends while the control drives the pattern
            // callbacks. The control's LastError is then the only error signal used here.
            _calibrationControl.StartCalibration(_calibrationData, _apiInterface);
            _errorCode = _calibrationControl.LastError;
            e.Result = _calibrationControl.LastError;
        }

        /// <summary>
        /// Handles the Click event of the StartButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the button prevents a second click from calling RunWorkerAsync on a busy
            // worker, which would throw InvalidOperationException.
            if (sender is Button btn) btn.IsEnabled = false;
            // Hides the placement hint, border and message so that only the measured colour is on
            // screen.
            ColorPattern.ShowMCA02 = false;
            ColorPattern.PatternHint = new Thickness(0);
            ColorPattern.PatternBorderBrush = Brushes.Transparent;
            ColorPattern.PatternBorderThickness = 0;
            MessageDialog.Visibility = Visibility.Hidden;
            _swCalWorker.RunWorkerAsync();
        }

        private void InitialPatternSize()
        {
            // The sensor's physical size becomes a share of the panel's physical size, scaled to
            // the display area and converted to layout units. Example: sensor height 30, panel
            // height 300 in the same unit, area height 2160 and scaling 1.5 give 30/300*2160 = 216
            // pixels, then 144 units.
            Rect displayArea = _calibrationWindow.CurrentDisplayModel.GetDisplayArea();
            double physicWidth = _calibrationWindow.CurrentDisplayModel.PhysicWidth;
            double physicHeight = _calibrationWindow.CurrentDisplayModel.PhysicHeight;
            double sensorWidth = _calibrationData.CalibratorParameter.InstrumentType.GetCalibratorWidth();
            double sensorHeight = _calibrationData.CalibratorParameter.InstrumentType.GetCalibrtorHeight();
            if (_calibrationData.CalibratorParameter.InstrumentType is EmbeddedConfig)
            {
                ColorPattern.Height = (sensorHeight / physicHeight * displayArea.Height) / _scalingFactor; ;
                ColorPattern.Width = (sensorWidth / physicWidth * displayArea.Width) / _scalingFactor;

                // 根據支援的嵌入式感測器位置設定顯示位置
                switch (DisplaySupportHelper.GetEmbeddedSensorSupport(_calibrationWindow.CurrentDisplayModel.ModelName))
                {
                    // A position value not listed here leaves the pattern's current alignment
                    // unchanged.
                    case DisplaySupportHelper.EmbeddedSensorPosition.CenterTop:
                        ColorPattern.VerticalAlignment = VerticalAlignment.Top;
                        ColorPattern.HorizontalAlignment = HorizontalAlignment.Center;
                        break;
                    case DisplaySupportHelper.EmbeddedSensorPosition.LeftTop:
                        ColorPattern.VerticalAlignment = VerticalAlignment.Top;
                        ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                    case DisplaySupportHelper.EmbeddedSensorPosition.RightTop:
                        ColorPattern.VerticalAlignment = VerticalAlignment.Top;
                        ColorPattern.HorizontalAlignment = HorizontalAlignment.Right;
                        break;
                    case DisplaySupportHelper.EmbeddedSensorPosition.Center:
                        ColorPattern.VerticalAlignment = VerticalAlignment.Center;
                        ColorPattern.HorizontalAlignment = HorizontalAlignment.Center;
                        break;
                    case DisplaySupportHelper.EmbeddedSensorPosition.LeftMiddle:
                        ColorPattern.VerticalAlignment = VerticalAlignment.Center;
                        ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                    case DisplaySupportHelper.EmbeddedSensorPosition.RightMiddle:
                        ColorPattern.VerticalAlignment = VerticalAlignment.Center;
                        ColorPattern.HorizontalAlignment = HorizontalAlignment.Right;
                        break;
                    case DisplaySupportHelper.EmbeddedSensorPosition.CenterBottom:
                        ColorPattern.VerticalAlignment = VerticalAlignment.Bottom;
                        ColorPattern.HorizontalAlignment = HorizontalAlignment.Center;
                        break;
                    case DisplaySupportHelper.EmbeddedSensorPosition.LeftBottom:
                        ColorPattern.VerticalAlignment = VerticalAlignment.Bottom;
                        ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                    case DisplaySupportHelper.EmbeddedSensorPosition.RightBottom:
                        ColorPattern.VerticalAlignment = VerticalAlignment.Bottom;
                        ColorPattern.HorizontalAlignment = HorizontalAlignment.Right;
                        break;
                }
            }
            else
            {
                // Other instruments get the same size but keep the alignment they already have.
                ColorPattern.Height = (sensorHeight / physicHeight * displayArea.Height) / _scalingFactor; ;
                ColorPattern.Width = (sensorWidth / physicWidth * displayArea.Width) / _scalingFactor;
            }
        }

        //Thread.Sleep to confirm calibration pattern and display command received.
        private int setPatternBackground(nint instance, int r, int g, int b)
        {
            // Invoke is synchronous, so the colour is set before the sleep starts on the calling
            // thread. The (byte) casts keep only the low 8 bits, so 256 becomes 0 and 300 becomes
            // 44. The method always returns 0.
            Dispatcher.Invoke(() =>
            {
                _logger.LogInformation($"SoftwareCalibrating Background color [{r}, {g}, {b}]");
                _backgroundBrush.Color = Color.FromRgb((byte)r, (byte)g, (byte)b);
                this.DoEvents();
            });
            System.Threading.Thread.Sleep(100); // this delay is looks like need for signal transmitting.
            return 0;
        }

        private int setPatternPosition(nint instance, int left, int top, int width, int height)
        {
            // Coordinates arrive in device pixels. Forcing Left/Top alignment makes the margin an
            // offset from the top-left corner and replaces any placement from InitialPatternSize.
            Dispatcher.Invoke(() =>
            {
                _logger.LogInformation($"SoftwareCalibrating Set Pattern Position [{left}, {top}, {width}, {height}]");

                ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
                ColorPattern.VerticalAlignment = VerticalAlignment.Top;
                // Width and height are rounded up, but the margin is not. Example at scaling 1.5:
                // width 301 gives 200.67, rounded to 201, while left 300 gives a margin of 200.
                ColorPattern.Width = Math.Ceiling(width / _scalingFactor);
                ColorPattern.Height = Math.Ceiling(height / _scalingFactor);
                ColorPattern.Margin = new Thickness(left / _scalingFactor, top / _scalingFactor, 0, 0);
                this.DoEvents();
            });
            System.Threading.Thread.Sleep(100); // this delay is looks like need for signal transmitting.
            return 0;
        }

        private int showColorPattern(nint instance, int r, int g, int b)
        {
            Dispatcher.Invoke(() =>
            {
                // The pattern is made visible before its colour changes, and closePattern hides it
                // again.
                ColorPattern.Visibility = Visibility.Visible;
                _logger.LogInformation($"SoftwareCalibrating Show Pattern color [{r}, {g}, {b}]");
                _patternBrush.Color = Color.FromRgb((byte)r, (byte)g, (byte)b);
                this.DoEvents();
            });
            System.Threading.Thread.Sleep(100); // this delay is looks like need for signal transmitting.
            return 0;
        }

        private int showInstrumentAlignFrame(nint instance, int centerX, int centerY)
        {
            Dispatcher.Invoke(() =>
            {
                _logger.LogInformation($"SoftwareCalibrating Show aligment [{centerX}, {centerY}]");

                ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
                ColorPattern.VerticalAlignment = VerticalAlignment.Top;
                // Centres the pattern's current size on the given device-pixel point, so Width and
                // Height must already be set. Example: centerX 960 at scaling 1.5 with Width 144
                // gives a left margin of 640 - 72 = 568.
                ColorPattern.Margin = new Thickness(centerX / _scalingFactor - ColorPattern.Width / 2, centerY / _scalingFactor - ColorPattern.Height / 2, 0, 0);
                this.DoEvents();
            });
            System.Threading.Thread.Sleep(100); // this delay is looks like need for signal transmitting.
            return 0;
        }

        private int showMessage(nint instance, int messageIndex)
        {
            Dispatcher.Invoke(() =>
            {
                // The message index is only logged. The same loading message is shown for every
                // index.
                LoadingMessage.Visibility = Visibility.Visible;
                _logger.LogInformation($"Show Message [{messageIndex}]");
                this.DoEvents();
            });
            System.Threading.Thread.Sleep(100); // this delay is looks like need for signal transmitting.
            return 0;
        }

        private int closePattern(nint instance)
        {
            // Unlike the other callbacks, this one returns without the 100 ms sleep after hiding
            // the pattern.
            Dispatcher.Invoke(() =>
            {
                _logger.LogInformation("Close Pattern");
                ColorPattern.Visibility = Visibility.Hidden;
                this.DoEvents();
            });
            return 0;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            PresentationSource source = PresentationSource.FromVisual(window);
            Matrix m = source.CompositionTarget.TransformToDevice;
            // M11 is the horizontal device scale, and it is applied to both axes. It must be read
            // before InitialPatternSize, which divides by it.
            _scalingFactor = m.M11;

            InitialPatternSize();

            StartButton.Focus();

            if (_autoStart)
            {
                // Reuses the click handler with the page as sender. Since the sender is not a
                // Button, the Start button stays enabled.
                StartButton_Click(sender, e);
            }
        }

        private void Image_Loading_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // 修正動畫播放與停止
            if (this.Resources["LoadingAnime"] is Storyboard Sb)
            {
                // The storyboard runs while the loading image is visible and stops when it is
                // hidden. Nothing happens if the LoadingAnime resource is missing or is not a
                // Storyboard.
                if ((bool)e.NewValue)
                {
                    Sb.Begin();
                }
                else
                {
                    Sb.Stop();
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Reports code 1000 to the window. This handler does nothing to either worker.
            _calibrationWindow.CalibrationProcessEnd(1000);
        }

        private int setSensorPatternPosition(nint instance, int left, int top, int width, int height)
        {
            return 0;
        }
    }
}
