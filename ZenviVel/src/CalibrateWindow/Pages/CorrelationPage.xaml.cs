/*
 * Drives a WPF page that shows colour patches for a calibration-instrument correlation run. The
 * constructor connects the page's callback methods to a ZenviVelInterface and prepares a
 * BackgroundWorker. The start button runs StartCorrelation on that worker, once or twice depending
 * on IsSupportUC, and the completion handler hands the resulting error code to the calibration
 * window. During a run the callbacks move onto the UI thread with Dispatcher.Invoke, recolour or
 * move the patterns, then hold for the configured interval. Page_Loaded reads the device scaling
 * factor that the callbacks divide device pixel values by, and sizes the pattern from the
 * instrument's dimensions.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using Microsoft.Extensions.Logging;

using ZenviVel.Calibrator;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.CalibrationTarget;
using ZenviVel.Extensions;
using ZenviVel.Utilities;
using ZenviVel.ZenviVelCore;


namespace ZenviVel.CalibrateWindow.Pages
{
    /// <summary>
    /// CorrelationPage.xaml 的互動邏輯
    /// </summary>
    public partial class CorrelationPage : Page
    {
        /// <summary>
        /// A per-instance identifier that setPatternBackground writes to the console on each call.
        /// </summary>
        System.Guid id = System.Guid.NewGuid();
        #region Calibration Members

        private ZenviVelInterface _apiInterface;
        /// <summary>
        /// These brushes are shared. The constructor gives _patternBrush to both ColorPattern and
        /// SensorColorPattern, so changing its Color in showColorPattern recolours both at once.
        /// setPatternBackground recolours BaseGrid the same way through _backgroundBrush.
        /// </summary>
        private SolidColorBrush _backgroundBrush = new SolidColorBrush(Color.FromRgb(17, 17, 18));
        private SolidColorBrush _patternBrush = new SolidColorBrush(Color.FromRgb(52, 56, 66));
        private ICorrelationData _correlationData;
        private ILogger _logger;
        private BackgroundWorker _worker;
        private ICalibrationWindow _calibrationWindow;
        private int _errorCode;
        /// <summary>
        /// Device pixels per WPF unit, read from the window's transform in Page_Loaded; it stays 1
        /// until then. At a factor of 1.5, a 300-pixel width from the instrument becomes 200 units.
        /// </summary>
        public double _scalingFactor { get; set; } = 1;
        private ZenviVelCore.ICalibrationControl _calibrationControl;
        #endregion
        public CorrelationPage(ICalibrationWindow calibrationWindow, ZenviVel.CalibrationTarget.ICorrelationData correlationData, ZenviVelCore.ICalibrationControl calibrationControl, double displayFreq, ILogger logger)
        {
            this.InitializeComponent();

            this._calibrationWindow = calibrationWindow;
            this.BaseGrid.Background = _backgroundBrush;
            this.ColorPattern.Foreground = _patternBrush;
            this.SensorColorPattern.Foreground = _patternBrush;
            this._correlationData = correlationData;
            this._calibrationControl = calibrationControl;

            // The instrument type selects the UI: OtherCalibratorConfig hides the calibrator
            // message, and MCA02Config turns on the MCA02 display, which Button_Click switches off
            // again when the run starts.
            if (this._correlationData.CalibratorParameter.InstrumentType is OtherCalibratorConfig)
            {
                this.CalibratorMessage.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (this._correlationData.CalibratorParameter.InstrumentType is MCA02Config)
            {
                this.ColorPattern.ShowMCA02 = true;
            }

            this._logger = logger;

            //Define a BackgroundWorker to running the calibration aciton on worker thread
            this._worker = new BackgroundWorker();
            this._worker.DoWork += this.Worker_DoWork;
            this._worker.RunWorkerCompleted += this.Worker_RunWorkerCompleted;

            //initial calibrator instance and event handler
            this._apiInterface = new ZenviVelInterface();
            // The calibration control receives this interface in Worker_DoWork, so these delegates
            // are how it drives the pattern display during a run.
            this._apiInterface.SetPatternBackgroud = setPatternBackground;
            this._apiInterface.SetPatternPosition = setPatternPosition;
            this._apiInterface.ShowColorPattern = showColorPattern;
            this._apiInterface.ShowInstrumentAlignFrame = showInstrumentAlignFrame;
            this._apiInterface.ShowMessage = showMessage;
            this._apiInterface.ClosePattern = closePattern;
            this._apiInterface.SetSensorPatternPosition = setSensorPatternPosition;



            // Published once, when the page is constructed, with the calibrating text from
            // Resource.
            this._calibrationWindow.MessageCenter.Publish(this, new DialogFilterMessage(true, Resource.string_calibrating, true));
        }
        #region Instrument Calibration Event Methods



        private void Button_Click(object sender, RoutedEventArgs e)
        {
            #region 切換介面狀態

            // Disabling the button stops a second click from calling RunWorkerAsync while the
            // worker is busy, which BackgroundWorker rejects with InvalidOperationException. The
            // hint and border are cleared so that only the pattern colour remains on screen.
            this.StartButton.IsEnabled = false;
            this.MessageDialog.Visibility = Visibility.Collapsed;
            this.ColorPattern.ShowMCA02 = false;
            this.ColorPattern.PatternHint = new Thickness(0);
            this.ColorPattern.PatternBorderBrush = Brushes.Transparent;
            this.ColorPattern.PatternBorderThickness = 0;
            #endregion
            // StartCorrelation runs off the UI thread, which leaves that thread free to serve the
            // Dispatcher.Invoke calls from the callbacks.
            this._worker.RunWorkerAsync();

        }


        #endregion
        private void Worker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread because the worker was created there. The button stays
            // disabled, so each page instance runs one correlation.
            this.StartButton.IsEnabled = false;

            // An exception thrown in StartCorrelation, or a result that DoWork never assigned, is
            // reported as -100.
            if (e.Error != null || e.Result == null)
            {
                this._calibrationWindow.CalibrationProcessEnd(-100);
            }
            else
                this._calibrationWindow.CalibrationProcessEnd((int)e.Result);
        }

        private void Worker_DoWork(object? sender, DoWorkEventArgs e)
        {
            bool success = false;
            // execute main calibration method on worker thread


            success = this._calibrationControl.StartCorrelation(false, this._apiInterface, this._correlationData);
            // LastError is stored before the success check, so a failed pass still reports its
            // code. When the second pass runs, its code replaces the first.
            e.Result = this._calibrationControl.LastError;

            if (!success)
                return;

            // The second pass, with true, runs only when the first pass succeeded and IsSupportUC
            // is set.
            if (this._correlationData.IsSupportUC)
            {
                success = this._calibrationControl.StartCorrelation(true, this._apiInterface, this._correlationData);
                e.Result = this._calibrationControl.LastError;
                if (!success)
                    return;
            }
        }

        private void InitialPatternSize()
        {
            System.Windows.Rect displayArea = this._calibrationWindow.CurrentDisplayModel.GetDisplayArea();
            double displayWidth = this._calibrationWindow.CurrentDisplayModel.PhysicWidth;
            double displayHeight = this._calibrationWindow.CurrentDisplayModel.PhysicHeight;


            double calibratorWidth = this._correlationData.CalibratorParameter.InstrumentType.GetCalibratorWidth();
            double calibratorHeight = this._correlationData.CalibratorParameter.InstrumentType.GetCalibrtorHeight();

            // Converts the instrument's physical size into pixels by its fraction of the display's
            // physical size, then divides by the scaling factor to get WPF units. For example, a
            // width of 50 on a display 500 wide with a 3840-pixel area gives 384 pixels, which is
            // 256 units at factor 1.5. Page_Loaded sets the factor before calling this.
            this.ColorPattern.Height = calibratorHeight / displayHeight * displayArea.Height / _scalingFactor;
            this.ColorPattern.Width = calibratorWidth / displayWidth * displayArea.Width / _scalingFactor;
        }

        private void UpdateScalingFactor()
        {
        }
        #region calibration callback function
        private int setPatternBackground(nint instance, int r, int g, int b)
        {
            // Invoke is synchronous, so the calling thread waits until the colour change and the
            // UISleep hold have finished on the UI thread before the callback returns 0.
            this.Dispatcher.Invoke(() =>
            {
                this._logger.LogInformation($"Set Pattern Background [{r}, {g}, {b}]");

                // Casting to byte keeps only the low eight bits, so a value outside 0–255 wraps
                // around instead of clamping.
                this._backgroundBrush.Color = Color.FromRgb((byte)r, (byte)g, (byte)b);
                Console.WriteLine(id.ToString());
                UISleep();
            });

            this.DoEvents();
            return 0;
        }

        private int setPatternPosition(nint instance, int left, int top, int width, int height)
        {
            this.Dispatcher.Invoke(() =>
            {
                this._logger.LogInformation($"Set Pattern Position [{left}, {top}, {width}, {height}]");
                // Left and top alignment make Margin an absolute offset from the top-left corner.
                this.ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
                this.ColorPattern.VerticalAlignment = VerticalAlignment.Top;
                // Sizes are rounded up after scaling: 301 / 1.5 = 200.67 becomes 201. The margin
                // keeps the unrounded quotient.
                this.ColorPattern.Width = Math.Ceiling(width / _scalingFactor);
                this.ColorPattern.Height = Math.Ceiling(height / _scalingFactor);
                this.ColorPattern.Margin = new Thickness(left / _scalingFactor, top / _scalingFactor, 0, 0);
                UISleep();
            });

            this.DoEvents();
            return 0;
        }

        private int setSensorPatternPosition(nint instance, int left, int top, int width, int height)
        {
            this.Dispatcher.Invoke(() =>
            {
                this._logger.LogInformation($"Set Sensor Pattern Position [{left}, {top}, {width}, {height}]");
                this._logger.LogInformation("Current scaling factor: {ScaleFactor}", this._scalingFactor.ToString());

                this.SensorColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
                this.SensorColorPattern.VerticalAlignment = VerticalAlignment.Top;
                // Unlike setPatternPosition, this method rounds all four values up, so the offset
                // is a whole number of units; a left of 100 at factor 1.5 gives 67.
                double widthScaled = Math.Ceiling(width / _scalingFactor);
                double heightScaled = Math.Ceiling(height / _scalingFactor);
                double leftScaled = Math.Ceiling(left / _scalingFactor);
                double topScaled = Math.Ceiling(top / _scalingFactor);
                this.SensorColorPattern.Width = widthScaled;
                this.SensorColorPattern.Height = heightScaled;
                this.SensorColorPattern.Margin = new Thickness(leftScaled, topScaled, 0, 0);
                this._logger.LogInformation("Scaled Sensor Pattern Position [{Left}, {Top}, {Width}, {Height}]",
                            leftScaled, topScaled, widthScaled, heightScaled);
                UISleep();
            });

            this.DoEvents();
            return 0;
        }

        private int showColorPattern(nint instance, int r, int g, int b)
        {
            this.Dispatcher.Invoke(() =>
            {
                this._logger.LogInformation($"Show Pattern color [{r}, {g}, {b}]");
                // Clearing the text removes any message that showMessage left on the pattern
                // before the colour appears.
                this.ColorPattern.PatternMessage = "";
                this.ColorPattern.Visibility = System.Windows.Visibility.Visible;
                this.SensorColorPattern.Visibility = System.Windows.Visibility.Visible;

                this._patternBrush.Color = Color.FromRgb((byte)r, (byte)g, (byte)b);
                UISleep();
            });
            this.DoEvents();
            return 0;
        }

        private int showInstrumentAlignFrame(nint instance, int centerX, int centerY)
        {
            this.Dispatcher.Invoke(() =>
            {
                this._logger.LogInformation($"Show Instrument Align at [{centerX}, {centerY}]");
                this.ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
                this.ColorPattern.VerticalAlignment = VerticalAlignment.Top;

                // The margin is the scaled centre coordinate minus half the current pattern size, using
                // the size InitialPatternSize or the last setPatternPosition call left in place.
                this.ColorPattern.Margin = new Thickness(centerX / _scalingFactor - this.ColorPattern.Width / 2, centerY / _scalingFactor - this.ColorPattern.Height / 2, 0, 0);
                UISleep();
            });
            this.DoEvents();
            return 0;
        }

        private int showMessage(nint instance, int messageIndex)
        {
            this.Dispatcher.Invoke(() =>
            {
                // The pattern shows only the index number; this method looks up no message text.
                this.ColorPattern.PatternMessage = $"Show Message [{messageIndex}]";
                this._logger.LogInformation($"Show Message [{messageIndex}]");
                UISleep();
            });
            this.DoEvents();
            return 0;

        }

        private int closePattern(nint instance)
        {
            this.Dispatcher.Invoke(() =>
            {
                this._logger.LogInformation("Close Pattern");
                // Only ColorPattern is collapsed. SensorColorPattern stays visible with its last
                // colour.
                this.ColorPattern.Visibility = System.Windows.Visibility.Collapsed;
                UISleep();
            });
            this.DoEvents();
            return 0;
        }

        /// <summary>
        /// 工作執行緒休息不占用UI執行緒
        /// </summary>
        /// <param name="milliSec"></param>
        private void UISleep(int milliSec)
        {
            // Waits milliSec milliseconds on the calling thread by checking the clock and calling
            // DoEvents on each pass. The do-while runs at least once, even when milliSec is zero.
            this.DoEvents();
            DateTimeOffset start = DateTimeOffset.Now;
            do
            {
                this.DoEvents();

            } while ((DateTimeOffset.Now - start) < TimeSpan.FromMilliseconds(milliSec));

            this.DoEvents();
        }
        private void UISleep()
        {
            // The hold time comes from AppConfigHelper.PatternIntervalTime. Each callback calls
            // this inside its Dispatcher.Invoke, so the loop keeps the UI thread, and the waiting
            // caller, busy for that interval after each pattern change.
            int milliSec = AppConfigHelper.PatternIntervalTime;
            this.DoEvents();
            DateTimeOffset start = DateTimeOffset.Now;
            do
            {
                this.DoEvents();

            } while ((DateTimeOffset.Now - start) < TimeSpan.FromMilliseconds(milliSec));

            this.DoEvents();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);


            // The window's composition transform gives device pixels per unit. M11 is the
            // horizontal scale, and this page uses it for both axes.
            PresentationSource source = PresentationSource.FromVisual(window);


            var m = source.CompositionTarget.TransformToDevice;
            _scalingFactor = m.M11;

            // Must come after the factor is set, because InitialPatternSize divides by it.
            InitialPatternSize();
        }
        #endregion


    }
}
