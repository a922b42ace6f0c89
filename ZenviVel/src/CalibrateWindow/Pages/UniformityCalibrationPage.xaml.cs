/*
 * Runs the uniformity step of a calibration as a WPF page. The constructor takes the grid size
 * from the calibration data's user-mode target, sizes the on-screen pattern and plugs this page's
 * drawing callbacks into a ZenviVelInterface. The start button drives a two-phase flow through
 * ICalibrationControl: the first click prepares the environment and shows a first grid cell, and
 * each later click measures, which either asks for another cell or finishes. On finishing, the
 * page parses ucReport.txt into a UniformityResult. Every ending is reported to the window through
 * CalibrationProcessEnd.
 */
using ZenviVel.ZenviVelCore;
using ZenviVel.CalibrationTarget;
using ZenviVel.Utilities;

using Microsoft.Extensions.Logging;
using Microsoft.VisualBasic.FileIO;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

using ZenviVel.DataType;
using ZenviVel.MessageBroker;
using ZenviVel.Extensions;

namespace ZenviVel.CalibrateWindow.Pages
{
    /// <summary>
    /// UniformityCalibrationPage.xaml 的互動邏輯
    /// </summary>
    public partial class UniformityCalibrationPage : Page
    {
        /// <summary>
        /// Handed to the calibration control on every call; its delegate fields point at this
        /// page's callbacks, set in the constructor.
        /// </summary>
        ZenviVelInterface _apiInterface;
        ICalibrationData? _calibrationData;
        ILogger _logger;
        ICalibrationWindow _calibrationWindow;
        int _errorCode;
        ICalibrationControl _calibrationControl;
        /// <summary>
        /// Read from the window's current display model on each access, not cached.
        /// </summary>
        public double ScalingFactor => _calibrationWindow.CurrentDisplayModel.GetScalingFactor();
        /// <summary>
        /// Assigned only after both blocks of the report have been parsed; it stays null if a run
        /// never gets that far.
        /// </summary>
        public UniformityResult? UniformityResult { get; private set; } = null;
        /// <summary>
        /// Copied from UserModeTarget in the constructor; it sets both the grid size and how many
        /// report lines each block holds.
        /// </summary>
        private UniformityConfig _uniformityTarget = UniformityConfig.Uniformity_Off;
        /// <summary>
        /// Both brushes are assigned to UniformityPattern once and then recoloured in place by the
        /// callbacks, so changing Color changes the screen without reassigning anything.
        /// </summary>
        private SolidColorBrush _backgroundBrush = new SolidColorBrush(Color.FromRgb(17, 17, 18));
        private SolidColorBrush _patternBrush = new SolidColorBrush(Color.FromRgb(52, 56, 66));
        /// <summary>
        /// Per-instance identifier, written to the console each time the background colour is set.
        /// </summary>
        private Guid id = Guid.NewGuid();
        /// <summary>
        /// False until the first start click; it switches the button from the preparation phase to
        /// the measuring phase and is never reset here.
        /// </summary>
        private bool isMeasuring = false;

        public UniformityCalibrationPage(ICalibrationWindow calibrationWindow, ICalibrationData calibrationData, ICalibrationControl calibrationControl, double displayFreq, ILogger logger)
        {
            InitializeComponent();
            _calibrationWindow = calibrationWindow;
            _calibrationData = calibrationData;
            _logger = logger;
            _calibrationControl = calibrationControl;

            _apiInterface = new ZenviVelInterface();

            _apiInterface.ShowColorPattern = new ShowColorPattern(showColorPattern);
            _apiInterface.SetPatternBackgroud = new SetPatternBackground(setPatternBackground);
            _apiInterface.SetPatternPosition = new SetPatternPosition(setPatternPosition);
            _apiInterface.ShowMessage = new ShowMessage(showMessage);
            _apiInterface.ClosePattern = new ClosePattern(closePattern);
            _apiInterface.SetSensorPatternPosition = new SetSensorPatternPosition(setSensorPatternPosition);
            _apiInterface.ShowInstrumentAlignFrame = new ShowInstrumentAlignFrame(showInstrumentAlignFrame);

            // Without a user-mode target the window is told the process ended with -1000, and the
            // brushes, temp-dir cleanup and grid sizing below are all skipped.
            if (_calibrationData.UserModeTarget != null)
            {
                _uniformityTarget = _calibrationData.UserModeTarget.UniformityTarget;
            }
            else
            {
                _calibrationWindow.CalibrationProcessEnd(-1000);
                return;
            }

            UniformityPattern.Foreground = _patternBrush;
            UniformityPattern.Background = _backgroundBrush;

            // Clears the working directory that the report is later read from and copied out of.
            FileHelper.CleanTempDir(FileHelper.UniformityPath, true, _logger);

            // 5 and 13 are the middle cell of 9 and 25 cells counted from 1 row by row. Any other
            // target leaves the control's rows, columns and index untouched.
            switch (_uniformityTarget)
            {
                case UniformityConfig.Uniformity_3x3:
                    UniformityPattern.RowCount = 3;
                    UniformityPattern.ColumnCount = 3;
                    UniformityPattern.PatternIndex = 5;
                    break;
                case UniformityConfig.Uniformity_5x5:
                    UniformityPattern.RowCount = 5;
                    UniformityPattern.ColumnCount = 5;
                    UniformityPattern.PatternIndex = 13;
                    break;
                default:
                    break;
            }

            _logger.LogInformation($"Uniformity Calibration Page Initialized. Uniformity Target : {_uniformityTarget}");

            _calibrationWindow.MessageCenter.Publish(this, new DialogFilterMessage(true, ZenviVel.Language.Resource.string_calibrating, true));

            StartButton.Focus();
        }

        public void InitialPattern()
        {

        }


        /// <summary>
        /// Callback for the calibration control: logs the RGB values and recolours the shared
        /// background brush. The ints are cast to byte, which in the default unchecked context
        /// keeps only the low 8 bits, so 256 becomes 0. Returns 0 after a 500 ms pumped wait.
        /// </summary>
        private int setPatternBackground(IntPtr instance, int r, int g, int b)
        {
            // Dispatcher.Invoke runs the update synchronously on the page's UI thread whichever
            // thread calls; the wait that follows runs outside it.
            this.Dispatcher.Invoke(new Action(() => {
                _logger.LogInformation($"Set Pattern Background [{r}, {g}, {b}]");
                _backgroundBrush.Color = Color.FromRgb((byte)r, (byte)g, (byte)b);
                Console.WriteLine(id.ToString());
            }));
            UISleep();
            return 0;
        }
        /// <summary>
        /// Only logs the rectangle; the pattern's layout is not changed. Still waits 500 ms and
        /// returns 0.
        /// </summary>
        private int setPatternPosition(IntPtr instance, int left, int top, int width, int height)
        {
            this.Dispatcher.Invoke(new Action(() => {
                _logger.LogInformation($"Set Pattern Position [{left}, {top}, {width}, {height}]");
            }));
            UISleep();
            return 0;
        }
        /// <summary>
        /// Makes the pattern visible and recolours its foreground brush, then waits 1000 ms, twice
        /// as long as the other callbacks, before returning 0.
        /// </summary>
        private int showColorPattern(IntPtr instance, int r, int g, int b)
        {
            this.Dispatcher.Invoke(new Action(() => {
                _logger.LogInformation($"Show Pattern color [{r}, {g}, {b}]");
                UniformityPattern.Visibility = Visibility.Visible;
                _patternBrush.Color = Color.FromRgb((byte)r, (byte)g, (byte)b);
                this.DoEvents();
            }));
            UISleep(1000);
            return 0;
        }
        /// <summary>
        /// Only logs the centre point, then waits 500 ms and returns 0.
        /// </summary>
        private int showInstrumentAlignFrame(IntPtr instance, int centerX, int centerY)
        {
            this.Dispatcher.Invoke(new Action(() => {
                _logger.LogInformation($"Show Instrument Align at [{centerX}, {centerY}]");
            }));
            UISleep();
            return 0;
        }
        /// <summary>
        /// Only logs the message index, then waits 500 ms and returns 0.
        /// </summary>
        private int showMessage(IntPtr instance, int messageIndex)
        {
            this.Dispatcher.Invoke(new Action(() => {
                _logger.LogInformation($"Show Message [{messageIndex}]");
            }));
            UISleep();
            return 0;
        }
        /// <summary>
        /// Collapsed hides the pattern and frees its layout space; returns 0 after a 500 ms wait.
        /// </summary>
        private int closePattern(IntPtr instance)
        {
            this.Dispatcher.Invoke(new Action(() => {
                _logger.LogInformation($"Close Pattern");
                UniformityPattern.Visibility = Visibility.Collapsed;
            }));
            UISleep();
            return 0;
        }

        /// <summary>
        /// The first click prepares the measurement and shows a cell. Each later click measures and
        /// either shows the next cell, parses the finished report, or ends the process with the
        /// control's error.
        /// </summary>
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // DoEvents and the callbacks pump input during the long calls below, so the button
            // stays disabled until the handler finishes to keep a second click from re-entering
            // it.
            StartButton.IsEnabled = false;
            if (isMeasuring)
            {
                int ret = 0;
                MessageDialog.Visibility = Visibility.Collapsed;
                UniformityPattern.ShowPatternMessage(false);
                UniformityPattern.DisplayHint = false;
                this.DoEvents();
                // -1 means failure with the reason in LastError, 0 means the report is complete,
                // and any other value is the next cell to show.
                ret = _calibrationControl.MeasureUniformity(_calibrationData.UserModeTarget, _apiInterface);
                if (ret == -1)
                {
                    _logger.LogError($"Uniformity Calibration Failed. Error Code : {_calibrationControl.LastError}");
                    _calibrationWindow.CalibrationProcessEnd(_calibrationControl.LastError);
                }
                else if (ret == 0)
                {
                    _logger.LogError("Uniformity Calibration Success. Parsing report data.");
                    try
                    {
                        int gridUnit = 0;
                        int dataLineQuantity = 0;
                        // A 3x3 grid gives 9 data lines per block, and 5x5 gives 25. Any other
                        // target leaves both at 0, so both loops read nothing and the lists stay
                        // empty.
                        switch (_uniformityTarget)
                        {
                            case UniformityConfig.Uniformity_3x3:
                                dataLineQuantity = 9;
                                gridUnit = 3;
                                break;
                            case UniformityConfig.Uniformity_5x5:
                                dataLineQuantity = 25;
                                gridUnit = 5;
                                break;
                        }

                        List<MeasureData> MDataUniformityBefore = new List<MeasureData>();
                        List<MeasureData> MDataUniformityAfter = new List<MeasureData>();

                        // The report is semicolon-delimited: 3 header lines, the first data block,
                        // 2 lines between the blocks, then the second data block.
                        using (TextFieldParser parser = new TextFieldParser(Path.Combine(FileHelper.UniformityPath, "ucReport.txt")))
                        {
                            parser.TextFieldType = FieldType.Delimited;
                            parser.SetDelimiters(";");
                            string[]? fields;

                            // These three reads skip the header; their fields are discarded.
                            fields = parser.ReadFields();
                            fields = parser.ReadFields();
                            fields = parser.ReadFields();

                            // Each data line carries luminance in field 1, x in field 2 and y in
                            // field 3; field 0 is not read. A line with fewer than four fields
                            // throws IndexOutOfRangeException, which the catch below handles.
                            for (int i = 0; i < dataLineQuantity; i++)
                            {
                                fields = parser.ReadFields();
                                // ReadFields returns null at end of file, so a report shorter than
                                // the expected block ends the run here.
                                if (fields == null)
                                {
                                    _logger.LogError("Parsing Uniformity Data Failed : Data line empty");
                                    throw new Exception("Parsing Uniformity Data Failed : Data line empty");
                                }

                                double x = 0;
                                double y = 0;
                                double lum = 0;

                                // InvariantCulture keeps '.' as the decimal point whatever the
                                // system locale; NumberStyles.Any also accepts signs, exponents
                                // and group separators.
                                if (!double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out lum))
                                {
                                    _logger.LogError("Parsing Uniformity Data Failed : lum:" + fields[1] + " can't be parsed");
                                    throw new Exception("Parsing Uniformity Data Failed : lum:" + fields[1] + " can't be parsed");
                                }

                                if (!double.TryParse(fields[2], NumberStyles.Any, CultureInfo.InvariantCulture, out x))
                                {
                                    _logger.LogError("Parsing Uniformity Data Failed : x:" + fields[2] + " can't be parsed");
                                    throw new Exception("Parsing Uniformity Data Failed : x:" + fields[2] + " can't be parsed");
                                }

                                if (!double.TryParse(fields[3], NumberStyles.Any, CultureInfo.InvariantCulture, out y))
                                {
                                    _logger.LogError("Parsing Uniformity Data Failed : y:" + fields[3] + " can't be parsed");
                                    throw new Exception("Parsing Uniformity Data Failed : y:" + fields[3] + " can't be parsed");
                                }

                                _logger.LogInformation($"Uniformity Data After[{i}] : x:{x}, y:{y}, lum:{lum}");

                                // The first block in the file is stored as the after data.
                                MDataUniformityAfter.Add(new MeasureData(x, y, lum));
                            }

                            // Skips the two lines between the blocks.
                            fields = parser.ReadFields();
                            fields = parser.ReadFields();

                            // Same layout as the first block; these rows are stored as the before
                            // data.
                            for (int i = 0; i < dataLineQuantity; i++)
                            {
                                fields = parser.ReadFields();
                                if (fields == null)
                                {
                                    _logger.LogError("Parsing Uniformity Data Failed : Data line empty");
                                    throw new Exception("Parsing Uniformity Data Failed : Data line empty");
                                }

                                double x = 0;
                                double y = 0;
                                double lum = 0;

                                if (!double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out lum))
                                {
                                    _logger.LogError("Parsing Uniformity Data Failed : lum:" + fields[1] + " can't be parsed");
                                    throw new Exception("Parsing Uniformity Data Failed : lum:" + fields[1] + " can't be parsed");
                                }

                                if (!double.TryParse(fields[2], NumberStyles.Any, CultureInfo.InvariantCulture, out x))
                                {
                                    _logger.LogError("Parsing Uniformity Data Failed : x:" + fields[2] + " can't be parsed");
                                    throw new Exception("Parsing Uniformity Data Failed : x:" + fields[2] + " can't be parsed");
                                }

                                if (!double.TryParse(fields[3], NumberStyles.Any, CultureInfo.InvariantCulture, out y))
                                {
                                    _logger.LogError("Parsing Uniformity Data Failed : y:" + fields[3] + " can't be parsed");
                                    throw new Exception("Parsing Uniformity Data Failed : y:" + fields[3] + " can't be parsed");
                                }

                                _logger.LogInformation($"Uniformity Data Before[{i}] : x:{x}, y:{y}, lum:{lum}");

                                MDataUniformityBefore.Add(new MeasureData(x, y, lum));
                            }
                        }
                        // The before list is passed first even though it was read second.
                        UniformityResult = new UniformityResult(gridUnit, MDataUniformityBefore, MDataUniformityAfter);
                        // Copies the whole uniformity working directory, report included, under
                        // the calibration log path.
                        FileHelper.DirectoryCopy(FileHelper.UniformityPath, FileHelper.CalibrationLogPath + @"Uniformity\", true, _logger);
                    }
                    catch (Exception ex)
                    {
                        // Any read, parse or copy failure ends the process with -1 and re-enables
                        // the button before returning.
                        _logger.LogError("Exception Occurred. " + ex.Message);
                        _logger.LogError(ex.StackTrace);
                        _calibrationWindow.CalibrationProcessEnd(-1);
                        StartButton.IsEnabled = true;
                        return;
                    }
                    // Reached only when parsing and copying both succeeded.
                    _calibrationWindow.CalibrationProcessEnd(0);
                }
                else
                {
                    // Shows the cell the control asked for and brings the dialog back so the user
                    // can press the button to measure it.
                    UniformityPattern.Visibility = Visibility.Visible;
                    UniformityPattern.PatternIndex = ret;
                    UniformityPattern.ShowPatternMessage(true);
                    UniformityPattern.DisplayHint = true;
                    MessageDialog.Visibility = Visibility.Visible;
                    StartButton.Focus();
                    this.DoEvents();
                }
            }
            else
            {
                MessageDialog.Visibility = Visibility.Collapsed;
                UniformityPattern.ShowPatternMessage(false);
                UniformityPattern.DisplayHint = false;
                this.DoEvents();
                // Set before InitialMessageDialog so the button and hint switch to the continue
                // text.
                isMeasuring = true;
                InitialMessageDialog();
                // -1 ends the process with LastError; any other value is the first cell to show.
                int index = _calibrationControl.InitialUnifomrityEnviroment(_calibrationData.UserModeTarget, _apiInterface);
                if (index == -1)
                {
                    _calibrationWindow.CalibrationProcessEnd(_calibrationControl.LastError);
                }
                else
                {
                    UniformityPattern.Visibility = Visibility.Visible;
                    UniformityPattern.PatternIndex = index;
                    UniformityPattern.ShowPatternMessage(true);
                    UniformityPattern.DisplayHint = true;
                    MessageDialog.Visibility = Visibility.Visible;
                    StartButton.Focus();
                    this.DoEvents();
                }
            }
            StartButton.IsEnabled = true;
        }

        /// <summary>
        /// Picks button caption, its automation name and hint text from isMeasuring; the automation
        /// name is kept equal to the caption.
        /// </summary>
        private void InitialMessageDialog()
        {
            if (isMeasuring)
            {
                StartButton.Content = ZenviVel.Language.Resource.string_continue;
                StartButton.SetValue(AutomationProperties.NameProperty, ZenviVel.Language.Resource.string_continue);
                this.Message.Text = ZenviVel.Language.Resource.string_uniformty_hint;
            }
            else
            {
                StartButton.Content = ZenviVel.Language.Resource.string_start;
                StartButton.SetValue(AutomationProperties.NameProperty, ZenviVel.Language.Resource.string_start);
                this.Message.Text = ZenviVel.Language.Resource.string_start_calibration_message;
            }
        }

        /// <summary>
        /// Busy-waits for more than milliSec while pumping the dispatcher, so the caller is held
        /// but the UI still renders and takes input. The loop spins the CPU for the whole wait.
        /// </summary>
        private void UISleep(int milliSec)
        {
            this.DoEvents();
            DateTimeOffset dt = DateTimeOffset.Now;
            while (true)
            {
                this.DoEvents();
                if (DateTimeOffset.Now - dt > TimeSpan.FromMilliseconds(milliSec))
                {
                    break;
                }
            }
            this.DoEvents();
        }

        /// <summary>
        /// Same pumped busy-wait as the overload above with a fixed 500 ms.
        /// </summary>
        private void UISleep()
        {
            int milliSec = 500;
            this.DoEvents();
            DateTimeOffset dt = DateTimeOffset.Now;
            while (true)
            {
                this.DoEvents();
                if (DateTimeOffset.Now - dt > TimeSpan.FromMilliseconds(milliSec))
                {
                    break;
                }
            }
            this.DoEvents();
        }

        /// <summary>
        /// Does nothing and returns 0.
        /// </summary>
        private int setSensorPatternPosition(IntPtr instance, int left, int top, int width, int height)
        {
            return 0;
        }
    }
}
