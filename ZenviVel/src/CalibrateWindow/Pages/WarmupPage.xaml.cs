/*
 * Shows the display warm-up screen of a calibration run: a page background with a coloured patch
 * sized to the measuring instrument, and a start button that launches the warm-up on a
 * BackgroundWorker. The constructor wires a ZenviVelInterface to callbacks of this page, and the
 * worker hands that interface to the calibration control's warm-up calls, through which the
 * background and patch can be recoloured, moved or hidden. Page_Loaded reads the DPI scale before
 * the patch is sized, and the pixel values the callbacks apply are divided by that scale. When the
 * worker finishes, its error code goes to the calibration window to end the process.
 */
using DoWorkEventHandler=System.ComponentModel.DoWorkEventHandler;
using RunWorkerCompletedEventHandler=System.ComponentModel.RunWorkerCompletedEventHandler;

using BackgroundWorker=System.ComponentModel.BackgroundWorker;
using DoWorkEventArgs=System.ComponentModel.DoWorkEventArgs;
using RunWorkerCompletedEventArgs=System.ComponentModel.RunWorkerCompletedEventArgs;

using ILogger=Microsoft.Extensions.Logging.ILogger;
using Microsoft.Extensions.Logging;

namespace ZenviVel.CalibrateWindow.Pages;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using CustomComponent;

using ZenviVel.CalibrationTarget;
using ZenviVel.Extensions;
using ZenviVel.ZenviVelCore;
using ZenviVel.Calibrator;
using ZenviVel.Language;
using ZenviVel.Models;
using ZenviVel.Utilities;



/// <summary>
/// Interaction logic for WarmupPage.xaml
/// </summary>
public partial class WarmupPage : Page
{
    /// <summary>
    /// Holds the targets and instrument settings; the worker reads it to pick the warm-up
    /// brightness call, and InitialPatternSize reads the instrument's physical size from it.
    /// </summary>
    private ICalibrationData _calibrationData = null;
    private ILogger _logger;
    private ZenviVelInterface _apiInterface;
    /// <summary>
    /// Runs the warm-up off the UI thread; it is created and wired once in the constructor and
    /// started by StartButton_Click.
    /// </summary>
    private BackgroundWorker _worker = null;

    /// <summary>
    /// Set as BaseGrid's background in the constructor; setPatternBackground changes this brush's
    /// Color in place, so the grid repaints without the brush being reassigned.
    /// </summary>
    private SolidColorBrush _backgroundBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(17, 17, 18));
    /// <summary>
    /// Set as the ColorPattern foreground in the constructor and recoloured in place by
    /// showColorPattern, in the same way as the background brush.
    /// </summary>
    private SolidColorBrush _patternBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(52, 56, 66));
    private ICalibrationWindow _calibrationWindow;
    private ICalibrationControl _calibrationControl;
    /// <summary>
    /// Value handed to CalibrationProcessEnd: the control's LastError after the work, replaced by
    /// the exception's HResult if the work threw.
    /// </summary>
    private int _errorCode = 0;
    private bool _autoStart = false;
    private double displayFreq = 60.0;
    /// <summary>
    /// Device pixels per device-independent unit, taken from the window in Page_Loaded; it stays
    /// 1.0 until then. Engine values arrive in device pixels and are divided by it, e.g. 300 px at
    /// a scale of 1.5 gives 200 units.
    /// </summary>
    public double _scalingFactor { get; set; } = 1.0;

    public WarmupPage(ICalibrationWindow calibrationWindow, ICalibrationData calibrationData, ICalibrationControl calibrationControl, double displayFreq, ILogger logger, bool autoStart = false)
    {
        this.InitializeComponent();

        this.BaseGrid.Background = _backgroundBrush;

        this.displayFreq = displayFreq;

        this.ColorPattern.Foreground = _patternBrush;

        _calibrationWindow = calibrationWindow;
        _calibrationControl = calibrationControl;

        _calibrationData = calibrationData;
        _logger = logger;
        _worker = new BackgroundWorker();
        _worker.DoWork += _worker_DoWork;
        _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
        _calibrationData = calibrationData;

        // The interface is passed to the calibration control's warm-up calls, which reach this
        // page only through these delegates.
        _apiInterface = new ZenviVelInterface();
        _apiInterface.SetPatternBackgroud = new SetPatternBackground(this.setPatternBackground);
        _apiInterface.SetPatternPosition = new SetPatternPosition(this.setPatternPosition);
        _apiInterface.ShowColorPattern = new ShowColorPattern(this.showColorPattern);
        _apiInterface.ShowInstrumentAlignFrame = new ShowInstrumentAlignFrame(this.showInstrumentAlignFrame);
        _apiInterface.ShowMessage = new ShowMessage(this.showMessage);
        _apiInterface.ClosePattern = new ClosePattern(this.closePattern);
        _apiInterface.SetSensorPatternPosition = new ZenviVelCore.SetSensorPatternPosition(setSensorPatternPosition);

        this._calibrationWindow.MessageCenter.Publish(this, new MessageBroker.DialogFilterMessage(true, Resource.string_warm_up_display));

        _autoStart = autoStart;

        // Embedded sensors get their own placement hint text; MCA02 instruments get the
        // ColorPattern's MCA02 display, which StartButton_Click turns off again.
        if (calibrationData.CalibratorParameter.InstrumentType is EmbeddedConfig)
        {
            this.CalibratorMessage.Text = Resource.string_embedded_sensor_place_indicator;
        }

        if (calibrationData.CalibratorParameter.InstrumentType is MCA02Config)
        {
            this.ColorPattern.ShowMCA02 = true;
        }
    }

    private void _worker_RunWorkerCompleted(object? sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
    {
        _logger.LogTrace("Warmup Worker Complete");
        // An exception thrown in _worker_DoWork arrives here as e.Error, e.g. an unknown model
        // name in the preset lookup; its HResult replaces any LastError value the work had stored.
        if (e.Error != null)
        {
            _logger.LogError(e.Error, "Warmup Worker Failed");
            _errorCode = e.Error.HResult;
        }
        // Called whether or not the work failed; when the worker was started from the UI thread,
        // this handler runs back on that thread.
        _calibrationWindow.CalibrationProcessEnd(_errorCode);
    }

    private void _worker_DoWork(object? sender, DoWorkEventArgs e)
    {
        _logger.LogTrace("Warmup Worker Start");
        // A user-mode target takes precedence over a preset target; if both are null no brightness
        // call is made and only LastError is read.
        if (_calibrationData.UserModeTarget != null)
        {
            // Limited brightness passes a fixed level of 100 to the limited call; otherwise the
            // target's Brightness, truncated to int, goes to the nits call.
            if (_calibrationData.UserModeTarget.MaxBrightnessType == CalibrationTarget.BrightnessType.Limited)
            {
                _calibrationControl.SetWarmUpBrightnessLimited(_calibrationData.UserModeTarget.Mode, 100, _apiInterface);
            }
            else
            {
                _calibrationControl.SetWarmUpBrightnessNits(_calibrationData.UserModeTarget.Mode, (int)_calibrationData.UserModeTarget.Brightness, _apiInterface);
            }
        }
        else if (_calibrationData.PresetModeTarget != null)
        {
            // Finds the model's preset list and the entry whose index equals the first preset
            // target; only element 0 is used. Single throws when no entry or more than one entry
            // matches, and the dictionary indexer throws for an unknown model name, either of
            // which ends the work with an error.
            PresetModeTarget defaultTarget = PresetModeHelper.PresetModeDictionary[_calibrationData.ModelName].Single(target => target.PresetModeIndex == _calibrationData.PresetModeTarget[0]);

            // Choice order: a nonzero Brightness uses the nits call, else a PWMSetting other than
            // -1 goes to the limited call, else BrightnessUI does. For example, Brightness 0 with
            // PWMSetting 40 makes a limited call with 40.
            if (defaultTarget.Brightness != 0.0f)
            {
                _calibrationControl.SetWarmUpBrightnessNits(_calibrationData.PresetModeTarget[0], (int)defaultTarget.Brightness, _apiInterface);
            }
            else if (defaultTarget.PWMSetting != -1)
            {
                _calibrationControl.SetWarmUpBrightnessLimited(_calibrationData.PresetModeTarget[0], defaultTarget.PWMSetting, _apiInterface);
            }
            else
            {
                _calibrationControl.SetWarmUpBrightnessLimited(_calibrationData.PresetModeTarget[0], defaultTarget.BrightnessUI, _apiInterface);
            }
        }
        // Read after the calls return, so it reflects the last call made, or whatever the control
        // held if no call ran.
        _errorCode = _calibrationControl.LastError;
    }

    private void StartButton_Click(object sender, RoutedEventArgs e)
    {
        // Disabling keeps a second click from calling RunWorkerAsync while the worker is busy,
        // which would throw. Only a Button sender is disabled; the auto-start call passes on the
        // sender that Page_Loaded received.
        if (sender is Button btn)
            btn.IsEnabled = false;

        // Clears the MCA02 display, hint margin and border so only the plain patch shows during
        // warm-up, and hides the message dialog before the worker starts.
        this.ColorPattern.ShowMCA02 = false;
        this.ColorPattern.PatternHint = new Thickness(0);
        this.ColorPattern.PatternBorderBrush = Brushes.Transparent;
        this.ColorPattern.PatternBorderThickness = 0;
        this.MessageDialog.Visibility = Visibility.Hidden;
        _worker.RunWorkerAsync();
    }

    private void InitialPatternSize()
    {
        // Scales the instrument's physical size to the screen: the ratio of instrument to panel
        // size, times the display area in pixels, divided by the DPI scale. E.g. a sensor 30 high
        // on a panel 300 high in the same units, with a 2160 px display area at scale 1.5, gives
        // 0.1 × 2160 / 1.5 = 144 units.
        Rect displayRect = this._calibrationWindow.CurrentDisplayModel.GetDisplayArea();
        double physicalDisplayWidth = this._calibrationWindow.CurrentDisplayModel.PhysicWidth;
        double physicalDisplayHeight = this._calibrationWindow.CurrentDisplayModel.PhysicHeight;

        var patternPhysicalWidth = _calibrationData.CalibratorParameter.InstrumentType.GetCalibratorWidth();
        var patternPhysicalHeight = _calibrationData.CalibratorParameter.InstrumentType.GetCalibrtorHeight();

        // Both branches size the patch the same way; only embedded sensors are also aligned to the
        // sensor's place on the panel.
        if (_calibrationData.CalibratorParameter.InstrumentType is EmbeddedConfig)
        {
            this.ColorPattern.Height = (patternPhysicalHeight / physicalDisplayHeight) * displayRect.Height / _scalingFactor;
            this.ColorPattern.Width = (patternPhysicalWidth / physicalDisplayWidth) * displayRect.Width / _scalingFactor;

            var patternPosition = DisplaySupportHelper.GetEmbeddedSensorSupport(this._calibrationWindow.CurrentDisplayModel.ModelName);
            // A position with no case here leaves the patch's alignment as it was.
            switch (patternPosition)
            {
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
            this.ColorPattern.Height = (patternPhysicalHeight / physicalDisplayHeight) * displayRect.Height / _scalingFactor;
            this.ColorPattern.Width = (patternPhysicalWidth / physicalDisplayWidth) * displayRect.Width / _scalingFactor;
        }
    }

    private int setPatternBackground(IntPtr instance, int r, int g, int b)
    {
        // Dispatcher.Invoke runs the change synchronously on the UI thread, which owns the brush,
        // so the callback returns only after the colour is set.
        this.Dispatcher.Invoke(() =>
        {
            _logger.LogInformation($"Warmup Background color [{r}, {g}, {b}]");
            _backgroundBrush.Color = System.Windows.Media.Color.FromRgb((byte)r, (byte)g, (byte)b);
        });
        // Unlike the other visible changes, no UISleep follows a background change.
        return 0;
    }

    private int setPatternPosition(IntPtr instance, int left, int top, int width, int height)
    {
        this.Dispatcher.Invoke(() =>
        {
            _logger.LogInformation($"Warmup Set Pattern Position [{left}, {top}, {width}, {height}]");
            ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
            ColorPattern.VerticalAlignment = VerticalAlignment.Top;
            // Width and height are rounded up after scaling, e.g. 301 px at 1.5 gives 200.67 and
            // then 201; the margin offsets are left unrounded.
            ColorPattern.Width = Math.Ceiling(width / this._scalingFactor);
            ColorPattern.Height = Math.Ceiling(height / this._scalingFactor);
            ColorPattern.Margin = new Thickness(left / this._scalingFactor, top / this._scalingFactor, 0, 0);
        });
        // Waits PatternIntervalTime milliseconds after the change before returning to the caller.
        UISleep();
        return 0;
    }

    private int showColorPattern(IntPtr instance, int r, int g, int b)
    {
        this.Dispatcher.Invoke(() =>
        {
            _logger.LogInformation($"Warmup Show Pattern color [{r}, {g}, {b}]");
            _patternBrush.Color = Color.FromRgb((byte)r, (byte)g, (byte)b);
        });
        UISleep();

        return 0;
    }

    private int showInstrumentAlignFrame(IntPtr instance, int centerX, int centerY)
    {
        this.Dispatcher.Invoke(() =>
        {
            _logger.LogInformation($"Warmup Show aligment [{centerX}, {centerY}]");
            ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
            ColorPattern.VerticalAlignment = VerticalAlignment.Top;
            // The margin is centerX minus half the current patch width, so it depends on Width
            // already holding its device-independent value. The centre values are divided by
            // _scalingFactor, like the other device-pixel values from the engine.
            ColorPattern.Margin = new Thickness(centerX / _scalingFactor - ColorPattern.Width / 2, centerY / _scalingFactor - ColorPattern.Height / 2, 0, 0);
        });
        UISleep();

        return 0;
    }

    private int showMessage(IntPtr instance, int messageIndex)
    {
        return 0;
    }

    private int closePattern(IntPtr instance)
    {
        this.Dispatcher.Invoke(() =>
        {
            _logger.LogInformation("Close Pattern");
            // Hidden keeps the patch's layout space rather than collapsing it.
            ColorPattern.Visibility = Visibility.Hidden;
        });
        UISleep();

        return 0;
    }

    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        // The scale has to be read here, once the page is in a window, and before
        // InitialPatternSize divides by it. M11 is the horizontal scale, e.g. 1.5 at 144 DPI.
        var window = System.Windows.Window.GetWindow(this);
        var source = PresentationSource.FromVisual(window);
        var transform = source.CompositionTarget.TransformToDevice;
        _scalingFactor = transform.M11;

        this.InitialPatternSize();

        this.StartButton.Focus();

        // Auto-start runs the same steps as a click right after loading.
        if (_autoStart)
        {
            this.StartButton_Click(sender, e);
        }
    }

    /// <summary>
    /// Same wait as the parameterless overload, but with the duration passed in.
    /// </summary>
    private void UISleep(int milliSec)
    {
        this.DoEvents();
        var current = DateTimeOffset.Now;
        do
        {
            this.DoEvents();
        } while ((DateTimeOffset.Now - current) < TimeSpan.FromMilliseconds(milliSec));
        this.DoEvents();
    }

    /// <summary>
    /// Busy-waits for AppConfigHelper.PatternIntervalTime milliseconds, calling DoEvents before the
    /// loop, on every pass and after it; the do-while runs at least once even for a zero or
    /// negative time.
    /// </summary>
    private void UISleep()
    {
        int delayTimer = AppConfigHelper.PatternIntervalTime;

        this.DoEvents();
        var current = DateTimeOffset.Now;
        do
        {
            this.DoEvents();
        } while ((DateTimeOffset.Now - current) < TimeSpan.FromMilliseconds(delayTimer));
        this.DoEvents();
    }

    private int setSensorPatternPosition(nint instance, int left, int top, int width, int height)
    {
        return 0;
    }
}
