/*
 * Runs a display calibration from a WPF page and draws the colour patches that the calibration
 * engine asks for. The constructor puts the page's drawing methods into a ZenviVelInterface as
 * callbacks. The Start button, or Page_Loaded when auto start is set, runs a BackgroundWorker
 * whose DoWork hands that interface to the engine in user mode or preset mode. Each callback
 * updates the UI through Dispatcher.Invoke and then waits about 500 ms before it returns 0 to the
 * engine. When the worker completes, it shows the report dialog on the UI thread and passes a
 * result code to the calibration window through CalibrationProcessEnd.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Extensions.Logging;
using ZenviVel.Appointment;
using ZenviVel.Calibrator;
using ZenviVel.CalibrationTarget;
using ZenviVel.CustomComponent;
using ZenviVel.DataType;
using ZenviVel.Extensions;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ZenviVelCore;
using ZenviVel.Report;
using ZenviVel.Utilities;

namespace ZenviVel.CalibrateWindow.Pages;

/// <summary>
/// Interaction logic for CalibratingPage.xaml
/// </summary>
public partial class CalibratingPage : Page
{
    private ZenviVelInterface _apiInterface;
    /// <summary>
    /// Assigned once to BaseGrid.Background in the constructor; setPatternBackground changes only
    /// its Color, so the new background shows without assigning the brush again.
    /// </summary>
    private readonly SolidColorBrush _backgroundBrush = new(Color.FromRgb(17, 17, 18));

    private ICalibrationData _calibrationData;
    private ILogger _logger;
    /// <summary>
    /// Shared with ColorPattern.Foreground in the same way, so showColorPattern recolours the patch
    /// by changing only the brush Color.
    /// </summary>
    private readonly SolidColorBrush _patternBrush = new(Color.FromRgb(52, 56, 66));
    private BackgroundWorker _worker;
    private ICalibrationWindow _calibrationWindow;
    /// <summary>
    /// Written on the worker thread after each engine call from LastError and read in
    /// Worker_RunWorkerCompleted; 0 means no error.
    /// </summary>
    private int _errorCode;
    private ICalibrationControl _calibrationControl;
    private Guid id = Guid.NewGuid();
    private bool _autoStart = false;
    /// <summary>
    /// When it has a value, it replaces CreateDate on the user mode result.
    /// </summary>
    private DateTimeOffset? _triggerTime = null;
    private UniformityResult _uniformityData = null;
    public List<Models.HistoryModel> HistroyList { get; private set; } = new List<Models.HistoryModel>();
    /// <summary>
    /// Device pixels per WPF unit, read from the window in Page_Loaded; until then it is 1, so
    /// sizes computed earlier would be left unscaled.
    /// </summary>
    private double _scalingFactor = 1;
    private ColorCenterMetaData _colorCenterMetaData = new ColorCenterMetaData();

    public CalibratingPage(
        ICalibrationWindow calibrationWindow,
        ICalibrationData calibrationData,
        ICalibrationControl calibrationControl,
        double displayFreq,
        ILogger logger,
        bool autoStart = false,
        ColorCenterMetaData colorCenterMetaData = null,
        UniformityResult uniformityData = null)
    { 
        InitializeComponent();
        _calibrationWindow = calibrationWindow;
        // A null argument keeps the empty default instance, so the report dialog always receives a
        // non-null value.
        if (colorCenterMetaData != null) _colorCenterMetaData = colorCenterMetaData;
        BaseGrid.Background = _backgroundBrush;
        ColorPattern.Foreground = _patternBrush;
        _calibrationData = calibrationData;
        _calibrationControl = calibrationControl;
        _autoStart = autoStart;
        _uniformityData = uniformityData;
        _logger = logger;
        _worker = new BackgroundWorker();
        _worker.DoWork += Worker_DoWork;
        _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;

        _apiInterface = new ZenviVelInterface
        {
            SetPatternBackgroud = setPatternBackground,
            SetPatternPosition = setPatternPosition,
            ShowColorPattern = showColorPattern,
            ShowInstrumentAlignFrame = showInstrumentAlignFrame,
            ShowMessage = showMessage,
            ClosePattern = closePattern,
            SetSensorPatternPosition = setSensorPatternPosition
        };
        // Tells the window's message subscribers that calibration has started and a loading
        // indicator should show.
        _calibrationWindow.MessageCenter.Publish(this, new DialogFilterMessage(true, Resource.string_calibrating, isShowLoading: true));

        if (calibrationData.CalibratorParameter.InstrumentType is EmbeddedConfig)
        {
            CalibratorMessage.Text = Resource.string_embedded_sensor_place_indicator;
        }
        if (calibrationData.CalibratorParameter.InstrumentType is MCA02Config)
        {
            // Shows the MCA02 hint before the run; StartButton_Click turns it off again when
            // measuring begins.
            ColorPattern.ShowMCA02 = true;
        }
        
    }

 

    private void StartButton_Click(object sender, RoutedEventArgs e)
    {
        // Disabled first so a second click cannot start the busy worker again; BackgroundWorker
        // throws if RunWorkerAsync is called while it is running.
        StartButton.IsEnabled = false;
        ColorPattern.ShowMCA02 = false;
        // The hint margin and border are cleared so that only the plain colour patch is under the
        // sensor while it measures.
        ColorPattern.PatternHint = new Thickness(0);
        ColorPattern.PatternBorderBrush = Brushes.Transparent;
        ColorPattern.PatternBorderThickness = 0;
        MessageDialog.Visibility = Visibility.Hidden;
        AppEventManager.Instance.SendCalibrateSensorEvent(_calibrationData.CalibratorParameter);
        _worker.RunWorkerAsync();
    }

    /// <summary>
    /// Runs on the UI thread after DoWork. An exception ends the process with an error code. A
    /// nonzero engine code ends it with that code. Otherwise a non-empty result list opens the
    /// report dialog, and the dialog's outcome chooses between 0 and the engine's last error.
    /// </summary>
    private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        StartButton.IsEnabled = false;
        if (e.Error != null)
        {
            _logger.LogError(e.Error, "Calibration Error");
            // An exception before the engine set a code still ends with an error, never with 0.
            var errorCode = _errorCode != 0 ? _errorCode : _calibrationControl.LastError;
            _calibrationWindow.CalibrationProcessEnd(errorCode != 0 ? errorCode : -100);
            return;
        }
        var calibrationResults = e.Result as List<CalibrationResult>;

        if (_errorCode != 0)
        {
            _calibrationWindow.CalibrationProcessEnd(_errorCode);
        }
        else
        {
            if (calibrationResults != null && calibrationResults.Count > 0)
            {
                // ShowDialog blocks here until the user closes the report, so
                // CalibrationProcessEnd below sees the final DialogResult.
                var reportView = new ReportViewerDialog(calibrationResults, _calibrationControl,_logger, _autoStart, _calibrationWindow.MessageCenter, _colorCenterMetaData);
                reportView.Owner = Window.GetWindow(this);
                reportView.ShowDialog();
                if (reportView.DialogResult == true)
                {
                    // The dialog's history list is copied only when the report is accepted.
                    HistroyList = reportView.HistoryList;
                    _calibrationWindow.CalibrationProcessEnd(0);
                }
                else
                {
                    _calibrationWindow.CalibrationProcessEnd(_calibrationControl.LastError);
                }
            }
        }
    }

    /// <summary>
    /// Runs on the worker thread, so the engine calls and the callbacks they make are off the UI
    /// thread. User mode is chosen when UserModeTarget is set, and preset mode only when it is null
    /// and the preset list is not empty. With neither, e.Result is an empty list.
    /// </summary>
    private void Worker_DoWork(object sender, DoWorkEventArgs e)
    {
        var calibrationResults = new List<CalibrationResult>();
        if (_calibrationData.UserModeTarget != null)
        {
            _logger.LogInformation("Calibrating User Mode");
            CalibrationResult? result = null;
            result = _calibrationControl.CalibrateUserMode(_calibrationData, _apiInterface);
            // A failure while copying the engine's log files is only logged, so it does not change
            // the calibration result or the error code.
            try
            {
                var destDir = Path.Combine(FileHelper.CalibrationLogPath, @"UserMode\");
                FileHelper.CleanTempDir(destDir, true, null);
                FileHelper.DirectoryCopy(FileHelper.UserTempPath, destDir,true, _logger);
            }
            catch (Exception exception)
            {
                _logger.LogWarning(exception, "Copy User Mode Calibration Log Error");
            }

            // Read after the log copy; the copy does not go through the calibration control.
            _errorCode = _calibrationControl.LastError;
            if (result != null)
            {
                if (_triggerTime.HasValue)
                {
                    result.CreateDate = _triggerTime.Value;
                }
                if(_uniformityData != null)
                {
                    // Only sizes 3 and 5 have a named target; any other size sets Uniformity_Off
                    // but the block list below is still built from that size.
                    switch (_uniformityData.Size)
                    {
                        case 3:
                            result.UniformityTarget = UniformityConfig.Uniformity_3x3;
                            break;
                        case 5:
                            result.UniformityTarget = UniformityConfig.Uniformity_5x5;
                            break;
                        default:
                            result.UniformityTarget = UniformityConfig.Uniformity_Off;
                            break;
                    }

                    // Blocks are stored row by row; with Size 3, index 5 becomes row 5 / 3 = 1 and
                    // column 5 % 3 = 2. After and Before must each hold at least Size × Size
                    // entries.
                    int blockCount = (_uniformityData.Size) * (_uniformityData.Size);
                    result.UnifomityVerifyData = new List<UniformityBlockData>();
                    
                    for (int i = 0; i < blockCount; i++)
                    {
                        UniformityBlockData blockData= new UniformityBlockData();
                        blockData.Row = i / _uniformityData.Size;
                        blockData.Column = i % _uniformityData.Size;
                        // The After reading becomes the measured data and the Before reading
                        // becomes the target for each block.
                        blockData.Data.MeasureData = _uniformityData.After[i];
                        blockData.Data.TargetData = _uniformityData.Before[i];
                        result.UnifomityVerifyData.Add(blockData);
                    }       
                }
                calibrationResults.Add(result);
            }
        }
        else if (_calibrationData.PresetModeTarget != null && _calibrationData.PresetModeTarget.Count > 0)
        {
            // The preset temp folder is emptied before the run, so the copy below holds only this
            // run's files.
            FileHelper.CleanTempDir(FileHelper.PresetTempPath, true, null);
            _logger.LogInformation("Calibrating Preset Mode");
            // Targets are sorted in place using their own comparison before the engine receives
            // them.
            _calibrationData.PresetModeTarget.Sort();
            calibrationResults = _calibrationControl.CalibratePresetMode(_calibrationData, _apiInterface);
            _errorCode = _calibrationControl.LastError;
            try
            {
                var destDir = Path.Combine(FileHelper.CalibrationLogPath, @"PresetMode\");
                FileHelper.CleanTempDir(destDir, true, null);
                FileHelper.DirectoryCopy(FileHelper.PresetTempPath, destDir, true, _logger);
            }
            catch(Exception exception)
            {
                _logger.LogWarning(exception, "Copy Preset Mode Calibration Log Error");
            }
        }
        e.Result = calibrationResults;
    }

    /// <summary>
    /// Sizes the patch to the calibrator's physical footprint: calibrator size divided by display
    /// physical size, times the display area, divided by _scalingFactor to give WPF units. For
    /// example, a 50-unit-wide calibrator on a 600-unit-wide display with a 3840-wide area at
    /// scaling 1.5 gives 50 / 600 × 3840 / 1.5 ≈ 213.3.
    /// </summary>
    private void InitialPatternSize()
    {
        var displayArea = _calibrationWindow.CurrentDisplayModel.GetDisplayArea();
        var CurrentWidth = _calibrationWindow.CurrentDisplayModel.PhysicWidth;
        var CurrentHeight = _calibrationWindow.CurrentDisplayModel.PhysicHeight;
        var CalibratorWidth = _calibrationData.CalibratorParameter.InstrumentType.GetCalibratorWidth();
        var CalibratorHeight = _calibrationData.CalibratorParameter.InstrumentType.GetCalibrtorHeight();
        if (_calibrationData.CalibratorParameter.InstrumentType is EmbeddedConfig)
        {
            ColorPattern.Height = CalibratorHeight / CurrentHeight * displayArea.Height / _scalingFactor;
            ColorPattern.Width = CalibratorWidth / CurrentWidth * displayArea.Width / _scalingFactor;
            var embeddedSensorPosition = DisplaySupportHelper.GetEmbeddedSensorSupport(_calibrationWindow.CurrentDisplayModel.ModelName);
            // Embedded sensors use the same size, but the patch is aligned to where the model's
            // sensor sits; a position not listed here leaves the alignment from XAML.
            switch (embeddedSensorPosition)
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
        ColorPattern.Height = CalibratorHeight / CurrentHeight * displayArea.Height / _scalingFactor;
        ColorPattern.Width = CalibratorWidth / CurrentWidth * displayArea.Width / _scalingFactor;
        }
    }

    #region Override Function
    /// <summary>
    /// Each callback returns 0 to the engine after the change is drawn. Dispatcher.Invoke blocks
    /// the calling thread until the UI work is done, and UISleep then adds a 500 ms delay before
    /// the engine continues.
    /// </summary>
    private int setPatternBackground(nint instance, int r, int g, int b)
    {
        Dispatcher.Invoke(() =>
        {
            _logger.LogInformation($"Set Pattern Background [{r}, {g}, {b}]");
            _backgroundBrush.Color = Color.FromRgb((byte)r, (byte)g, (byte)b);
            System.Console.WriteLine(id.ToString());
        });

        UISleep();
        return 0;
    }

    /// <summary>
    /// The engine gives device pixels. Width and height are rounded up after division by
    /// _scalingFactor; at scaling 1.5, 301 becomes 200.67 and then 201. The margins are not
    /// rounded.
    /// </summary>
    private int setPatternPosition(nint instance, int left, int top, int width, int height)
    {
        Dispatcher.Invoke(() =>
        {
            _logger.LogInformation($"Set Pattern Position [{left}, {top}, {width}, {height}]");
            ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
            ColorPattern.VerticalAlignment = VerticalAlignment.Top;
            ColorPattern.Width = Math.Ceiling(width / _scalingFactor);
            ColorPattern.Height = Math.Ceiling(height / _scalingFactor);
            ColorPattern.Margin = new Thickness(left / _scalingFactor, top / _scalingFactor, 0, 0);
            LoadingMessage.Visibility = Visibility.Hidden;
            this.DoEvents();
        });
        UISleep();
        return 0;
    }

    /// <summary>
    /// Clears any text on the patch and hides the loading message, so only the colour is shown
    /// while it is measured.
    /// </summary>
    private int showColorPattern(nint instance, int r, int g, int b)
    {
        Dispatcher.Invoke(() =>
        {
            _logger.LogInformation($"Show Pattern color [{r}, {g}, {b}]");
            ColorPattern.PatternMessage = "";
            ColorPattern.Visibility = Visibility.Visible;
            LoadingMessage.Visibility = Visibility.Hidden;
            _patternBrush.Color = Color.FromRgb((byte)r, (byte)g, (byte)b);
            this.DoEvents();
        });
        UISleep();
        return 0;
    }

    private int showInstrumentAlignFrame(nint instance, int centerX, int centerY)
    {
        Dispatcher.Invoke(() =>
        {
            _logger.LogInformation($"Show Instrument Align at [{centerX}, {centerY}]");
            // The margin is measured from the top-left corner, so alignment is set to Left and Top
            // first. For example, centerX 960 at scaling 1.5 with a 200-wide patch gives a left
            // margin of 960 / 1.5 − 100 = 540.
            ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
            ColorPattern.VerticalAlignment = VerticalAlignment.Top;
            // The engine passes device pixels; the center is converted to WPF units and the
            // margin is moved back by half the patch size, so the patch is centered on it.
            ColorPattern.Margin = new Thickness(centerX / _scalingFactor - ColorPattern.Width / 2,
                centerY / _scalingFactor - ColorPattern.Height / 2, 0, 0);
            this.DoEvents();
        });
        UISleep();
        return 0;
    }

    /// <summary>
    /// messageIndex is only written to the log; any index shows the same loading message.
    /// </summary>
    private int showMessage(nint instance, int messageIndex)
    {
        Dispatcher.Invoke(() =>
        {
            LoadingMessage.Visibility = Visibility.Visible;
            _logger.LogInformation($"Show Message [{messageIndex}]");
            this.DoEvents();
        });
        UISleep();
        return 0;
    }

    private int closePattern(nint instance)
    {
        Dispatcher.Invoke(() =>
        {
            _logger.LogInformation("Close Pattern");
            ColorPattern.Visibility = Visibility.Hidden;
            this.DoEvents();
        });
        UISleep();
        return 0;
    }

    /// <summary>
    /// The patch area is the fraction percent of the grid: each side is scaled by its square root,
    /// so 0.25 gives half the width and half the height. Values are used as given, without
    /// _scalingFactor, and no UISleep follows.
    /// </summary>
    private void setPatternPosition(nint instance, int left, int top, double percent)
    {
        Dispatcher.Invoke(() =>
        {
            var width = (int)(BaseGrid.ActualWidth * Math.Sqrt(percent));
            var height = (int)(BaseGrid.ActualHeight * Math.Sqrt(percent));
            ColorPattern.HorizontalAlignment = HorizontalAlignment.Left;
            ColorPattern.VerticalAlignment = VerticalAlignment.Top;
            ColorPattern.Width = width;
            ColorPattern.Height = height;
            ColorPattern.Margin = new Thickness(left, top, 0, 0);
        });

    }
    #endregion

    #region Self Function

    /// <summary>
    /// Returns the first subfolder directly under baseDir, in the order Directory.GetDirectories
    /// returns them, that holds the report file; returns null when none does. Folders below that
    /// level are not searched.
    /// </summary>
    private string FindPresetModeReportPath(string baseDir)
    {
        var directories = Directory.GetDirectories(baseDir);
        foreach(var directory in directories)
        {
            string reportPath = directory + "\\" + FileHelper.HITCalibrationReport;
            if (File.Exists(reportPath))
            {
                return reportPath;
            }
        }
        return null;
    }

    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        // The scaling factor must be known before InitialPatternSize uses it, so it is read here
        // on load rather than in the constructor. Only the horizontal factor M11 is taken and it
        // is used for both axes.
        var window = Window.GetWindow(this);
        var source = PresentationSource.FromVisual(window);
        Matrix m = source.CompositionTarget.TransformToDevice;
        _scalingFactor = m.M11;
        InitialPatternSize();
        StartButton.Focus();
        // Auto start runs only after the pattern has been sized, using the same path as a click.
        if (_autoStart)
        {
            StartButton_Click(sender, e);
        }
    }

    /// <summary>
    /// Waits by calling DoEvents in a loop until milliSec have passed, not by blocking the thread;
    /// the do-while runs DoEvents at least once inside the loop even for 0.
    /// </summary>
    private void UISleep(int milliSec)
    {
        this.DoEvents();
        DateTimeOffset startTime = DateTimeOffset.Now;
        do
        {
            this.DoEvents();
        } while (DateTimeOffset.Now - startTime < TimeSpan.FromMilliseconds(milliSec));
        this.DoEvents();
    }

    private void UISleep()
    {
        // Fixed 500 ms delay that each engine callback waits after its UI change before it
        // returns.
        int milliSec = 500;
        this.DoEvents();
        DateTimeOffset startTime = DateTimeOffset.Now;
        do
        {
            this.DoEvents();
        } while (DateTimeOffset.Now - startTime < TimeSpan.FromMilliseconds(milliSec));
        this.DoEvents();
    }

    private void Image_Loading_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // The animation runs while the loading image is visible and stops when it hides; if the
        // resource is missing or is not a Storyboard, nothing happens.
        if (Resources["LoadingAnime"] is Storyboard story)
        {
            if ((bool)e.NewValue)
                story.Begin();
            else
                story.Stop();
        }
    }
    #endregion

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        // Reports code 1000 straight to the window on a click.
        _calibrationWindow.CalibrationProcessEnd(1000);
    }


    /// <summary>
    /// Returns 0 to the engine and leaves the pattern as it is.
    /// </summary>
    private int setSensorPatternPosition(nint instance, int left, int top, int width, int height)
    {
        return 0;
    }
}
