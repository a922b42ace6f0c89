/*
 * Runs the brightness step of a calibration on a dark full-page background with a coloured
 * measuring pattern. The constructor wires two BackgroundWorkers and hands the core a set of
 * callbacks that repaint the background and pattern on the UI thread. The first Start click runs
 * the initial worker, which prepares the measuring environment while the core drives those
 * callbacks. When that finishes, the page either ends the process or starts a loop that shows the
 * live sensor luminance. A second click cancels the loop, which then ends the process. The
 * isInitial flag decides which of these two roles the button has, and _scalingFactor, read on
 * load, turns the core's device-pixel values into WPF units.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Extensions.Logging;
using ZenviVel.Calibrator;
using ZenviVel.CalibrationTarget;
using ZenviVel.CustomComponent;
using ZenviVel.Extensions;
using ZenviVel.Language;
using ZenviVel.Models;
using ZenviVel.MessageBroker;
using ZenviVel.ZenviVelCore;

namespace ZenviVel.CalibrateWindow.Pages;

/// <summary>
///     AdjustBrightnessPage.xaml 的互動邏輯
/// </summary>
public partial class AdjustBrightnessPage : Page
{
    /// <summary>
    /// Shared with setPatternBackground, which changes this brush's Color in place, so the grid
    /// repaints without Background being assigned again.
    /// </summary>
    private readonly SolidColorBrush _backgroundBrush = new(Color.FromRgb(0x11, 0x11, 0x12));
    /// <summary>
    /// Used as the pattern's Foreground, and showColorPattern recolours it the same way.
    /// </summary>
    private readonly SolidColorBrush _patternBrush = new(Color.FromRgb(0x34, 0x38, 0x42));
    private ICalibrationData? _calibrationData;
    private ILogger _logger;
    /// <summary>
    /// Written on the worker thread in _initialWorker_DoWork and read in its completed handler on
    /// the UI thread, where an exception's HResult can replace it.
    /// </summary>
    private int _errorCode;
    private ZenviVelInterface _apiInterface;
    private BackgroundWorker _initialWorker;
    private BackgroundWorker _measureWorker;
    /// <summary>
    /// When true, Page_Loaded calls the Start handler itself, so no click is needed.
    /// </summary>
    private bool _autoStart = false;
    private double displayFreq = 60;
    private ICalibrationWindow _calibrationWindow;
    private ICalibrationControl _calibrationControl;
    /// <summary>
    /// Becomes true only after initialisation succeeds, which turns the next Start click into
    /// "finish manual adjustment".
    /// </summary>
    private bool isInitial = false;
    /// <summary>
    /// Device pixels per WPF unit, taken from the horizontal DPI transform in Page_Loaded, and 1
    /// until then. Every pixel value that comes from the core is divided by it.
    /// </summary>
    public double _scalingFactor { get; set; } = 1;

    public AdjustBrightnessPage(ICalibrationWindow calibrationWindow, ICalibrationData calibrationData, ICalibrationControl calibrationControl, double displayFreq, ILogger logger, bool autoStart = false)
    {
        InitializeComponent();
        BaseGrid.Background = _backgroundBrush;
        this.displayFreq = displayFreq;
        ColorPattern.Foreground = _patternBrush;
        _calibrationWindow = calibrationWindow;
        _calibrationControl = calibrationControl;
        _calibrationData = calibrationData;
        _logger = logger;

        _initialWorker = new BackgroundWorker();
        _initialWorker.DoWork += _initialWorker_DoWork;
        _initialWorker.RunWorkerCompleted += _initialWorker_RunWorkerCompleted;

        _measureWorker = new BackgroundWorker();
        // Cancellation is enabled because the measuring loop only stops through CancelAsync from
        // the second Start click.
        _measureWorker.WorkerSupportsCancellation = true;
        _measureWorker.DoWork += _measureWorker_DoWork;
        _measureWorker.RunWorkerCompleted += _measureWorker_RunWorkerCompleted;

        _calibrationData = calibrationData;
        _apiInterface = new ZenviVelInterface();
        // The core calls these delegates from the initial worker's thread during
        // InitialMeasureEnviroment. Each one that draws marshals its work with Dispatcher.Invoke,
        // and every one returns 0.
        _apiInterface.SetPatternBackgroud = setPatternBackground;
        _apiInterface.SetPatternPosition = setPatternPosition;
        _apiInterface.ShowColorPattern = showColorPattern;
        _apiInterface.ShowInstrumentAlignFrame = showInstrumentAlignFrame;
        _apiInterface.ShowMessage = showMessage;
        _apiInterface.ClosePattern = closePattern;
        _apiInterface.SetSensorPatternPosition = setSensorPatternPosition;
        //Hide Button at the page
        _calibrationWindow.MessageCenter.Publish(this, new DialogFilterMessage(true, Resource.string_adjusting_brightness));
        _autoStart = autoStart;
        if(calibrationData.CalibratorParameter.InstrumentType is ZenviVel.Calibrator.EmbeddedConfig){
            // 設定顯示對應訊息字串
            CalibratorMessage.Text = Resource.string_embedded_sensor_place_indicator;
        }

        if (calibrationData.CalibratorParameter.InstrumentType is ZenviVel.Calibrator.MCA02Config)
        {
            // The MCA02 hint is shown only until Start is clicked, when it and the pattern border
            // are cleared.
            ColorPattern.ShowMCA02 = true;

        }
    }
    #region measureWorker
    /// <summary>
    /// Runs once the loop has exited after cancellation and ends the step with success, whatever
    /// the reading was, unless the loop threw.
    /// </summary>
    private void _measureWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
    {
        _calibrationWindow.CalibrationProcessEnd(e.Error != null ? e.Error.HResult : 0);
    }


    /// <summary>
    /// Polls the sensor until cancellation is requested. Each reading is formatted to two decimals
    /// (123.456 becomes "123.46") together with the target brightness. If UserModeTarget is null,
    /// that argument is null and string.Format renders it as empty.
    /// </summary>
    private void _measureWorker_DoWork(object? sender, DoWorkEventArgs e)
    {
        while (!_measureWorker.CancellationPending)
        {
            var currentLum = _calibrationControl.GetBrightnessFromSensor();
            // Invoke blocks this worker until the text is updated on the UI thread, so readings
            // never queue up.
            Dispatcher.Invoke(new Action(() =>
            {
                Message.Text =
                    string.Format(Resource.string_adjust_brighrness_message, currentLum.ToString("F2"),
                        _calibrationData.UserModeTarget?.Brightness);
            }));
            // Paces the loop to at most about five readings a second, plus however long the sensor
            // read takes.
            Thread.Sleep(200);
        }
    }
    #endregion
    #region _initialMeasureWorker
    /// <summary>
    /// Runs on the UI thread. A failure is either an exception thrown by the worker or a nonzero
    /// LastError captured in _errorCode, and either one ends the process with that code.
    /// </summary>
    private void _initialWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
    {

        _logger.LogTrace("Initial measure enviroment complete");
        if (e.Error != null)
        {
            _logger.LogError(e.Error, "Initial measure enviroment failed");
            _errorCode = e.Error.HResult;
        }
        if (_errorCode != 0)
        {
            _calibrationWindow.CalibrationProcessEnd(_errorCode);
            return;
        }

        // Set before the branch below, so that a Start click after the measuring loop has started
        // cancels it instead of running initialisation again.
        isInitial = true;
       
        // For DDC-capable models the process ends straight away with code 0, because _errorCode is
        // 0 at this point. Other support types not listed here leave the page unchanged.
        switch (DisplaySupportHelper.GetCalibrationSupportType(_calibrationData.ModelName))
        {
            case DisplaySupportHelper.DDCSupportType.BRIVERIA_PASupportDDC:
            case DisplaySupportHelper.DDCSupportType.BRIVERIA_PAVSeriesSupportDDC:
                _calibrationWindow.CalibrationProcessEnd(_errorCode);
                break;
            case DisplaySupportHelper.DDCSupportType.BRIVERIA_PANonSupportDDC:
            case DisplaySupportHelper.DDCSupportType.BRIVERIA_PAVSeriesNonSupportDDC:
            case DisplaySupportHelper.DDCSupportType.ThirdParty:
                // A fixed maximum brightness leaves the user nothing to adjust, so the step ends
                // here too.
                if (_calibrationData.UserModeTarget.MaxBrightnessType == BrightnessType.Fixed)
                {
                    _calibrationWindow.CalibrationProcessEnd(_errorCode);
                    return;
                }

                // Switches to manual adjustment by showing the readout dialog, re-enabling the
                // button as "next" and starting the polling loop.
                MessageDialog.Visibility = Visibility.Visible;
                CalibratorMessage.Visibility = Visibility.Collapsed;
                StartButton.IsEnabled = true;
                StartButton.Content = Resource.string_next;
                _measureWorker.RunWorkerAsync();
                break;
        }
    }

    /// <summary>
    /// Runs on a worker thread. While InitialMeasureEnviroment runs, the core calls back into the
    /// pattern methods below, which block this thread on the dispatcher.
    /// </summary>
    private void _initialWorker_DoWork(object? sender, DoWorkEventArgs e)
    {
        _logger.LogTrace("Initial measure enviroment start");

        _calibrationControl.InitialMeasureEnviroment(_calibrationData, _apiInterface);
        // This copy is what the completed handler checks. A value of 0 counts as success.
        _errorCode = _calibrationControl.LastError;
        e.Result = _calibrationControl.LastError;
    }
    #endregion

    #region UI Method

    /// <summary>
    /// Before initialisation succeeds, a click disables the button, strips the alignment
    /// decorations and starts the initial worker. After it succeeds, a click cancels the measuring
    /// loop, and that loop's completion handler ends the process.
    /// </summary>
    private void StartButton_Click(object sender, RoutedEventArgs e)
    {
        if (!isInitial){
            if ( sender is Button )
                (sender as Button)!.IsEnabled = false;
            // Clears the MCA02 hint and the border so that the sensor sees only the plain pattern
            // colour while measuring.
            ColorPattern.ShowMCA02 = false;
            ColorPattern.PatternHint = new Thickness(0);
            ColorPattern.PatternBorderBrush = Brushes.Transparent;
            ColorPattern.PatternBorderThickness = 0;
            MessageDialog.Visibility = Visibility.Collapsed;
            // Also reached from the auto-start in Page_Loaded. There the sender is not a Button,
            // so no button is disabled.
            _initialWorker.RunWorkerAsync();
            
        }else{
            _logger.LogInformation("Manual Set Brightness Finish");
            if ( sender is Button )
                (sender as Button)!.IsEnabled = false;
            _measureWorker.CancelAsync();
        }
        
    }
    /// <summary>
    /// Converts the sensor's physical size into on-screen size: the fraction of the display's
    /// physical size it covers, times the work-area pixels, divided by the DPI scale. Example: a
    /// 30-wide sensor on a 600-wide display, a 3840-pixel work area and scale 1.5 gives 30/600*3840
    /// = 192 pixels, or 128 units.
    /// </summary>
    private void InitialPatternSize()
    {
        var displayWorkArea = _calibrationWindow.CurrentDisplayModel.GetDisplayArea();
        var displayParam = _calibrationWindow.CurrentDisplayModel;
        var displayPhysicWidth = displayParam.PhysicWidth;
        var displayPhysicHeight = displayParam.PhysicHeight;

        double patternWidth = _calibrationData.CalibratorParameter.InstrumentType.GetCalibratorWidth();
        double patternHeight = _calibrationData.CalibratorParameter.InstrumentType.GetCalibrtorHeight();
        if (_calibrationData.CalibratorParameter.InstrumentType is EmbeddedConfig)
        {
            ColorPattern.Height = patternHeight / displayPhysicHeight * displayWorkArea.Height / _scalingFactor;
            ColorPattern.Width = patternWidth / displayPhysicWidth * displayWorkArea.Width / _scalingFactor;
            // The pattern is placed at the corner or edge where the model's built-in sensor sits.
            // A position not listed here keeps the alignment that was already set.
            switch (DisplaySupportHelper.GetEmbeddedSensorSupport(_calibrationWindow.CurrentDisplayModel.ModelName))
            {
                case DisplaySupportHelper.EmbeddedSensorPosition.CenterTop:
                    // sensor位置，中上
                    ColorPattern.VerticalAlignment = VerticalAlignment.Top;
                    ColorPattern.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                case DisplaySupportHelper.EmbeddedSensorPosition.LeftTop:
                    //sensor位置，左上
                    ColorPattern.VerticalAlignment = VerticalAlignment.Top;
                    ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case DisplaySupportHelper.EmbeddedSensorPosition.RightTop:
                    // sensor位置，右上
                    ColorPattern.VerticalAlignment = VerticalAlignment.Top;
                    ColorPattern.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case DisplaySupportHelper.EmbeddedSensorPosition.Center:
                    // sensor位置，中心
                    ColorPattern.VerticalAlignment = VerticalAlignment.Center;
                    ColorPattern.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                case DisplaySupportHelper.EmbeddedSensorPosition.LeftMiddle:
                    // sensor位置，左中
                    ColorPattern.VerticalAlignment = VerticalAlignment.Center;
                    ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case DisplaySupportHelper.EmbeddedSensorPosition.RightMiddle:
                    // sensor位置，右中
                    ColorPattern.VerticalAlignment = VerticalAlignment.Center;
                    ColorPattern.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case DisplaySupportHelper.EmbeddedSensorPosition.CenterBottom:
                    // sensor位置，中下
                    ColorPattern.VerticalAlignment = VerticalAlignment.Bottom;
                    ColorPattern.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                case DisplaySupportHelper.EmbeddedSensorPosition.LeftBottom:
                    //sensor位置，左下
                    ColorPattern.VerticalAlignment = VerticalAlignment.Bottom;
                    ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case DisplaySupportHelper.EmbeddedSensorPosition.RightBottom:
                    //sensor位置，右下
                    ColorPattern.VerticalAlignment = VerticalAlignment.Bottom;
                    ColorPattern.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
            }
        }
        else
        {
            // The size is the same as above, but the placement is left to the existing alignment
            // or to later calls from the core.
            ColorPattern.Height = patternHeight / displayPhysicHeight * displayWorkArea.Height / _scalingFactor;
            ColorPattern.Width = patternWidth / displayPhysicWidth * displayWorkArea.Width / _scalingFactor;

        }
    }

    /// <summary>
    /// 設定背景顏色
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    private int setPatternBackground(IntPtr instance, int r, int g, int b)
    {
        // 顯示背景顏色
        Dispatcher.Invoke(new Action(() =>
        {
            _logger.LogInformation("AdjustBrightness Background color [{R}, {G}, {B}]", r, g, b);
            // Each channel is cast to byte in an unchecked context, so values outside 0–255 wrap
            // around; for example, 300 becomes 44.
            _backgroundBrush.Color = Color.FromRgb((byte)r, (byte)g, (byte)b);

            this.DoEvents();
        }));
        // Waits after the UI update before returning to the core, giving the new colour time to
        // appear before anything is measured.
        Thread.Sleep(100);
        return 0;
    }

    /// <summary>
    /// 設定色塊位置
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="left"></param>
    /// <param name="top"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    private int setPatternPosition(IntPtr instance, int left, int top, int width, int height)
    {
        // 設定顯示圖樣位置
        Dispatcher.Invoke(new Action(() =>
        {
            _logger.LogInformation("AdjustBrightness Set Pattern Position [{Left}, {Top}, {Width}, {Height}]", left, top,
                width, height);
            // Alignment is forced to top-left so that the margin below acts as an absolute offset
            // from the page corner.
            ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
            ColorPattern.VerticalAlignment = VerticalAlignment.Top;


            // Rounding up keeps the pattern from shrinking below the requested size. For example,
            // a width of 101 at scale 1.25 is 80.8, which becomes 81.
            ColorPattern.Width = Math.Ceiling(width / _scalingFactor);
            ColorPattern.Height = Math.Ceiling(height / _scalingFactor);

            // Left and top are scaled like the size but are not rounded.
            ColorPattern.Margin = new Thickness(left / _scalingFactor, top / _scalingFactor, 0, 0);

            this.DoEvents();
        }));
        Thread.Sleep(100);
        return 0;
    }

    /// <summary>
    /// 設定色塊顏色
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="r"></param>
    /// <param name="g"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    private int showColorPattern(IntPtr instance, int r, int g, int b)
    {
        // 顯示色塊顏色
        Dispatcher.Invoke(new Action(() =>
        {
            // Makes the pattern visible again in case closePattern collapsed it earlier.
            ColorPattern.Visibility = Visibility.Visible;
            _logger.LogInformation("AdjustBrightness Show Pattern color [{R}, {G}, {B}]", r, g, b);
            // The cast to byte wraps out-of-range channels in the same way as in
            // setPatternBackground.
            _patternBrush.Color = Color.FromRgb((byte)r, (byte)g, (byte)b);

            this.DoEvents();
        }));
        Thread.Sleep(100);
        return 0;
    }

    /// <summary>
    /// 設定對準中心區域
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="centerX"></param>
    /// <param name="centerY"></param>
    /// <returns></returns>
    private int showInstrumentAlignFrame(IntPtr instance, int centerX, int centerY)
    {
        Dispatcher.Invoke(new Action(() =>
        {
            _logger.LogInformation("AdjustBrightness Show aligment [{CenterX}, {CenterY}]", centerX, centerY);
            // Top-left alignment is needed here too, because the centring below is worked out as a
            // margin from the page corner.
            ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
            ColorPattern.VerticalAlignment = VerticalAlignment.Top;
            // The margin is the given centre, divided by the DPI scale like the other core values,
            // minus half the pattern size, so the pattern is centred on it. Example: centre
            // (400, 300) at 100% with a 100x80 pattern gives a margin of (350, 260).
            ColorPattern.Margin = new Thickness(centerX / _scalingFactor - ColorPattern.Width / 2.0, centerY / _scalingFactor - ColorPattern.Height / 2.0,
                0, 0);

            this.DoEvents();
        }));
        Thread.Sleep(100);
        return 0;
    }

    /// <summary>
    /// 顯示訊息
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="messageIndex"></param>
    /// <returns></returns>
    private int showMessage(IntPtr instance, int messageIndex)
    {
        // The message index is ignored and the call reports 0 to the core.
        return 0;
    }

    /// <summary>
    /// 關閉顯示圖樣
    /// </summary>
    /// <param name="instance"></param>
    /// <returns></returns>
    private int closePattern(IntPtr instance)
    {
        Dispatcher.Invoke(new Action(() =>
        {
            _logger.LogInformation("Close Pattern");
            // Collapsed also removes the pattern from layout, not just from view. showColorPattern
            // makes it visible again.
            ColorPattern.Visibility = Visibility.Collapsed;
            this.DoEvents();
        }));
        Thread.Sleep(100);
        return 0;
    }
    #endregion

    /// <summary>
    /// 取得DPI縮放比例並初始化色塊
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        // 取得DPI縮放比例
        var mainWindow = Window.GetWindow(this);
        // M11 is the horizontal device scale, for example 1.5 at 150%. It is used for both axes
        // throughout the page.
        var ps = PresentationSource.FromVisual(mainWindow);
        var m = ps.CompositionTarget.TransformToDevice;
        _scalingFactor = m.M11;

        // 初始化色塊大小
        InitialPatternSize();
        // The pattern must be sized before auto-start runs, because InitialPatternSize needs
        // _scalingFactor, which is set above.
        StartButton.Focus();
        if (_autoStart)
        {
            // The Loaded sender is passed on, so the button stays enabled during the automatic
            // start.
            StartButton_Click(sender, e);
        }
    }

    private int setSensorPatternPosition(IntPtr instance, int left, int top, int width, int height)
    {
        // Ignores the given rectangle and reports 0 to the core.
        return 0;
    }

}
