/*
 * Hosts one step of a display calibration in a frame and reports how it ended. On load, the window
 * moves onto the selected display, maximizes, subscribes to display-change messages and navigates
 * to a page chosen by the calibration type. The page calls back into CalibrationProcessEnd. That
 * method picks its handling by the type of the current page: it logs, shows an error or notice
 * dialog, sets DialogResult, chains a uniformity pass into the regular calibrating page, or
 * closes. Closing restores the power state set in the constructor, removes the subscription and
 * publishes a dialog filter message.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.CalibrateWindow.Pages;
using ZenviVel.CalibrationTarget;
using ZenviVel.Dialogs;
using ZenviVel.Extensions;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using static ZenviVel.CalibrateWindow.ICalibrationWindow;
using Resource = ZenviVel.Language.Resource;

namespace ZenviVel.CalibrateWindow
{
    public partial class CalibrateWindow : Window, ICalibrationWindow
    {
        /// <summary>
        /// Gives every page its CalibrationControl, releases resources on failure, and enables
        /// software calibration through PreConfigHelper after a successful software run.
        /// </summary>
        private CalibrationControlManager _controlManager;
        private Microsoft.Extensions.Logging.ILogger _logger;
        /// <summary>
        /// Replaced by DisplayChangedUpdate with the entry that has the same serial number, so
        /// later refresh-rate lookups read that display's newest settings.
        /// </summary>
        private IDisplayModel _currentDisplay;

        private CalibrateType _type;
        public IProArtMessageCenter MessageCenter { get; private set; }
        /// <summary>
        /// Set at the start of CalibrationProcessEnd before any branch, so it holds the last code
        /// even when the frame's content matches none of the handled page types.
        /// </summary>
        public int Result { get; private set; }
        public IDisplayModel CurrentDisplayModel => _currentDisplay;
        public bool RecoveryColorSetting { get; set; } = false;

        /// <summary>
        /// Only one of these two is filled, depending on which constructor ran. If the field that
        /// _type needs is null, Loaded navigates to no page.
        /// </summary>
        private ICalibrationData _calibrationData = null;
        private ICorrelationData _correlationData = null;

        /// <summary>
        /// Used for the warm-up, calibrating, brightness and software types. With
        /// CalibrateType.Correlation, _correlationData stays null and Loaded shows no page.
        /// </summary>
        public CalibrateWindow(IDisplayModel displayModel, ICalibrationData calibrationData, CalibrationControlManager controlManager, CalibrateType type, IProArtMessageCenter messgeCenter, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            // Paired with PowerManager.RestoreForCurrentThread in Window_Closed, so the setting
            // lasts for the window's lifetime on this thread.
            PowerManager.PreventForCurrentThread(true);
            ContentFrame.Content = null;
            _currentDisplay = displayModel;
            _calibrationData = calibrationData;
            _controlManager = controlManager;
            _type = type;
            _logger = logger;
            MessageCenter = messgeCenter;
        }

        /// <summary>
        /// Only writes a log line when the garbage collector finalizes the window.
        /// </summary>
        ~CalibrateWindow()
        {
            _logger.LogInformation("CalibrateWindow Finalizer");
        }

        /// <summary>
        /// Runs the search on the window's dispatcher through Invoke, so _currentDisplay is
        /// replaced on the UI thread. If no display in the list matches, the old model stays; if
        /// several match, the last one wins.
        /// </summary>
        private void DisplayChangedUpdate(ProArtMessage<DisplayChangedMessage> message)
        {
            // A window opened without a display is never given one by this handler.
            if (_currentDisplay == null) return;
            this.Dispatcher.Invoke(() =>
            {
                foreach (IDisplayModel display in message.Message.CurrentList)
                {
                    if (display.SerialNumber.Equals(_currentDisplay.SerialNumber))
                    {
                        _currentDisplay = display;
                    }
                }
            });
        }

        /// <summary>
        /// Used for CalibrateType.Correlation; _calibrationData stays null, so the other types
        /// navigate nowhere with this constructor.
        /// </summary>
        public CalibrateWindow(IDisplayModel displayModel, ICorrelationData corrleationData, CalibrationControlManager controlManager, CalibrateType type, IProArtMessageCenter messgeCenter, Microsoft.Extensions.Logging.ILogger logger)
        {
            InitializeComponent();
            PowerManager.PreventForCurrentThread(true);
            ContentFrame.Content = null;
            _currentDisplay = displayModel;
            _correlationData = corrleationData;
            _controlManager = controlManager;
            _type = type;
            _logger = logger;
            MessageCenter = messgeCenter;
        }

        private void CalibrateWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
            Window window = Window.GetWindow(this);
            PresentationSource source = PresentationSource.FromVisual(window);
            // M11 is the horizontal device scale; at 144 DPI it is 1.5. Dividing by it turns
            // device pixels into WPF units.
            Matrix m = source.CompositionTarget.TransformToDevice;
            double dpiFactor = m.M11;
            // Fallback area used only when no display model was given.
            Rect selectedDisplayArea = new Rect(0, 0, 1920, 1080);


            if (_currentDisplay != null) selectedDisplayArea = _currentDisplay.GetDisplayArea();

            _logger.LogInformation("Select Display Area: {Left}, {Top}, {Width}, {Height}", selectedDisplayArea.Left, selectedDisplayArea.Top, selectedDisplayArea.Width, selectedDisplayArea.Height);
            // The window is moved inside the chosen display before it is maximized, so WPF
            // maximizes it on that display. Example: area at (1920, 0), size 3840×2160, dpiFactor
            // 1.5 gives Top = ceil(960 / 1.5) = 640 and Left = ceil((1920 + 540) / 1.5) = 1640.
            Top = Math.Ceiling((selectedDisplayArea.Top + (selectedDisplayArea.Width / 4)) / dpiFactor);
            Left = Math.Ceiling((selectedDisplayArea.Left + (selectedDisplayArea.Height / 4)) / dpiFactor);
            _logger.LogInformation("Move Window To: {Left}, {Top}", Left, Top);

            WindowState = WindowState.Maximized;
            // Removed again in Window_Closed.
            MessageCenter.Subscribe<DisplayChangedMessage>(DisplayChangedUpdate);

            // Every case navigates only when its data object is non-null. Otherwise the frame
            // stays empty, and the window stays open with nothing to call CalibrationProcessEnd.
            switch (_type)
            {
                case CalibrateType.WarmUp:
                    {
                        if (_calibrationData != null)
                        {
                            // The refresh rate defaults to 60 when there is no display or no
                            // current setting. The value is passed to the page.
                            double displayFrequency = 60;
                            var displaySetting = _currentDisplay?.GetCurrentSetting();
                            if (displaySetting != null)
                            {
                                displayFrequency = displaySetting.DisplayFrequency;
                            }
                            ContentFrame.Navigate(new WarmupPage(this, _calibrationData, _controlManager.CalibrationControl, displayFrequency, _logger));
                        }
                    }
                    break;
                case CalibrateType.Calibrating:
                    {
                        if (_calibrationData != null)
                        {
                            double displayFrequency = 60;
                            var displaySetting = _currentDisplay?.GetCurrentSetting();
                            if (displaySetting != null)
                            {
                                displayFrequency = displaySetting.DisplayFrequency;
                            }

                            // Logs the whole calibration input as indented JSON before measuring
                            // starts.
                            _logger.LogInformation($"Start Calibration: CalibrationData:\n{Newtonsoft.Json.JsonConvert.SerializeObject(_calibrationData, Newtonsoft.Json.Formatting.Indented)}");

                            // A uniformity target other than Off or Factory runs the uniformity
                            // page first. Its success path in CalibrationProcessEnd then opens
                            // CalibratingPage with the uniformity result.
                            if (_calibrationData.UserModeTarget != null && _calibrationData.UserModeTarget.UniformityTarget != DataType.UniformityConfig.Uniformity_Off && _calibrationData.UserModeTarget.UniformityTarget != DataType.UniformityConfig.Uniformity_Factory)
                            {
                                ContentFrame.Navigate(new UniformityCalibrationPage(this, _calibrationData, _controlManager.CalibrationControl, displayFrequency, _logger));
                            }
                            else
                            {
                                ContentFrame.Navigate(new CalibratingPage(this, _calibrationData, _controlManager.CalibrationControl, displayFrequency, _logger));
                            }
                        }
                    }
                    break;
                case CalibrateType.Correlation:
                    {
                        if (_correlationData != null)
                        {
                            double displayFrequency = 60;
                            var displaySetting = _currentDisplay?.GetCurrentSetting();
                            if (displaySetting != null)
                            {
                                displayFrequency = displaySetting.DisplayFrequency;
                            }
                            ContentFrame.Navigate(new CorrelationPage(this, _correlationData, _controlManager.CalibrationControl, displayFrequency, _logger));
                        }
                    }
                    break;
                case CalibrateType.AdjustBrightness:
                    {
                        if (_calibrationData != null)
                        {
                            double displayFrequency = 60;
                            var displaySetting = _currentDisplay?.GetCurrentSetting();
                            if (displaySetting != null)
                            {
                                displayFrequency = displaySetting.DisplayFrequency;
                            }
                            ContentFrame.Navigate(new AdjustBrightnessPage(this, _calibrationData, _controlManager.CalibrationControl, displayFrequency, _logger));
                        }
                    }
                    break;
                case CalibrateType.SoftwareCalibration:
                    {
                        if (_calibrationData != null)
                        {
                            // The software page is the only one built without a refresh rate.
                            ContentFrame.Navigate(new SoftwareCalibratingPage(this, _calibrationData, _controlManager.CalibrationControl, _logger));
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Called by the hosted page, which receives this window in its constructor. The branch is
        /// chosen by the page type in ContentFrame. Content of any other type only stores Result
        /// and leaves the window open.
        /// </summary>
        public void CalibrationProcessEnd(int result)
        {
            Result = result;
            if (ContentFrame.Content is CalibratingPage)
            {
                _logger.LogInformation($"Calibration CalibrationProcessEnd: {result}");
                // Both 0 and 1000 count as success here. This branch never sets DialogResult.
                if (result != 0 && result != 1000)
                {
                    _logger.LogError($"Calibration Failed. Error Code: {result}");
                    // Resources are released before the modal error dialog blocks, so they are
                    // free while the user reads it.
                    _controlManager.ReleaseResource();
                    MessageDialog dialog = new MessageDialog(false) { Title = Resource.string_error, Message = $"Calibration Failed. Error Code: {result}", ButtonType = MessageBoxButton.OK, PositiveText = Resource.string_ok, Owner = this };
                    dialog.ShowDialog();
                }
                Close();
            }
            else if (ContentFrame.Content is WarmupPage)
            {
                _logger.LogInformation($"Warmup CalibrationProcessEnd: {result}");
                if (result != 0)
                {
                    _controlManager.ReleaseResource();
                    _logger.LogError($"Warmup Failed. Error Code: {result}");
                    MessageDialog dialog = new MessageDialog(false) { Title = Resource.string_error, Message = $"Warmup Failed. Error Code: {result}", ButtonType = MessageBoxButton.OK, PositiveText = Resource.string_ok, Owner = this };
                    dialog.ShowDialog();
                    // The caller reads false or true from DialogResult to learn whether warm-up
                    // succeeded.
                    DialogResult = false;
                }
                else
                {
                    DialogResult = true;
                }
                Close();
            }
            else if (ContentFrame.Content is UniformityCalibrationPage)
            {
                // The page is captured before navigating away so its UniformityResult can be
                // passed to CalibratingPage.
                UniformityCalibrationPage currPage = ContentFrame.Content as UniformityCalibrationPage;
                _logger.LogInformation($"Uniformity Calibration CalibrationProcessEnd: {result}");
                if (result != 0)
                {
                    _controlManager.ReleaseResource();
                    _logger.LogError($"Uniformity Failed. Error Code: {result}");
                    MessageDialog dialog = new MessageDialog(false) { Title = Resource.string_error, Message = $"Uniformity calibration Failed. Error Code: {result}", ButtonType = MessageBoxButton.OK, PositiveText = Resource.string_ok, Owner = this };
                    dialog.ShowDialog();
                    DialogResult = false;
                    Close();
                }
                else
                {
                    // On success the window stays open and calibration continues. When
                    // CalibratingPage finishes, the callback lands in the CalibratingPage branch.
                    // If _calibrationData is null, nothing further happens.
                    if (_calibrationData != null)
                    {
                        double displayFrequency = 60;
                        var displaySetting = _currentDisplay?.GetCurrentSetting();
                        if (displaySetting != null)
                        {
                            displayFrequency = displaySetting.DisplayFrequency;
                        }
                        // The last argument carries the uniformity measurement into the regular
                        // calibration.
                        ContentFrame.Navigate(new CalibratingPage(this, _calibrationData, _controlManager.CalibrationControl, displayFrequency, _logger, false, null, currPage?.UniformityResult));
                    }
                }
            }
            else if (ContentFrame.Content is CorrelationPage)
            {
                _logger.LogInformation($"Correlation CalibrationProcessEnd: {result}");
                if (result != 0)
                {
                    _controlManager.ReleaseResource();
                    _logger.LogError($"Correlation Failed. Error Code: {result}");
                    MessageDialog dialog = new MessageDialog(false) { Title = Resource.string_error, Message = $"Correlation Failed. Error Code: {result}", ButtonType = MessageBoxButton.OK, PositiveText = Resource.string_ok, Owner = this };
                    dialog.ShowDialog();
                }
                else
                {
                    // Success shows a notice instead of staying silent. The owner resolves to this
                    // window.
                    MessageDialog dialog = new MessageDialog(false) { Title = Resource.string_notice, Message = Resource.string_correlation_success_message, ButtonType = MessageBoxButton.OK, Owner = Window.GetWindow(this) };
                    dialog.ShowDialog();
                }
                Close();
            }
            else if (ContentFrame.Content is AdjustBrightnessPage)
            {
                if (result != 0)
                {
                    // The localized message gets the error code through String.Format. Unlike the
                    // other failure paths, this one does not call ReleaseResource.
                    MessageDialog dialog = new MessageDialog(false) { Title = Resource.string_notice, Message = String.Format(Resource.string_measure_brightness_error, result), ButtonType = MessageBoxButton.OK, Owner = Window.GetWindow(this) };
                    dialog.ShowDialog();
                    DialogResult = false;
                }
                else
                {
                    DialogResult = true;
                }
                Close();
            }
            else if (ContentFrame.Content is SoftwareCalibratingPage)
            {
                // Runs for every result, failures included, and before any dialog. It empties the
                // SoftwareCalibration log folder and copies the temporary software-calibration
                // files into it.
                var logPath = Path.Combine(FileHelper.CalibrationLogPath, @"SoftwareCalibration\");
                FileHelper.CleanTempDir(logPath);
                FileHelper.DirectoryCopy(FileHelper.SoftwareCalTempPath, logPath, true, _logger);
                switch (result)
                {
                    // Codes 0, 1 and 1000 close without an error dialog. Any other code releases
                    // resources and shows one centered on this window.
                    case 0:
                    case 1:
                    case 1000:
                        break;
                    default:
                        _logger.LogError($"Calibration Failed. Error Code: {result}");
                        _controlManager.ReleaseResource();
                        MessageDialog dialog = new MessageDialog(false) { Title = Resource.string_error, Message = $"Calibration Failed. Error Code: {result}", ButtonType = MessageBoxButton.OK, PositiveText = Resource.string_ok, Owner = this };
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        dialog.ShowDialog();
                        break;
                }
                // Only 0 enables software calibration in the pre-configuration. Codes 1 and 1000
                // close without it.
                switch (result)
                {
                    case 0:
                        _controlManager.PreConfigHelper.SetSoftwareCalibration();
                        break;
                    default:
                        break;
                }
                Close();
            }
        }

        /// <summary>
        /// Undoes what the constructor and Loaded set up: the power state, the display-change
        /// subscription and the dialog filter.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            PowerManager.RestoreForCurrentThread();
            MessageCenter.Unsubscribe<DisplayChangedMessage>(DisplayChangedUpdate);
            MessageCenter.Publish(this, new DialogFilterMessage(false));
        }

        /// <summary>
        /// The wait is split into three parts. It blocks for 100 ms, pumps UI events through
        /// DoEvents until milliSec has passed, then blocks another 100 ms. UISleep(500) therefore
        /// takes about 700 ms, and the UI responds only during the middle 500.
        /// </summary>
        private void UISleep(int milliSec)
        {
            System.Threading.Thread.Sleep(100);
            DateTimeOffset sleepTimer = DateTimeOffset.Now;
            do
            {
                this.DoEvents();
            } while (DateTimeOffset.Now - sleepTimer < TimeSpan.FromMilliseconds(milliSec));
            System.Threading.Thread.Sleep(100);
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
