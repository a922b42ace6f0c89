/*
 * Shows a full-screen tutorial on a given display with a box sized to the calibrator's footprint,
 * showing where to place the sensor. Sizing runs on Loaded, and a click on the grid or the close
 * button ends it with a true result.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Calibrator;
using ZenviVel.Models;
using System.Windows;
using System.Windows.Input;

namespace ZenviVel.Dialogs
{
    /// <summary>
    /// SensorTutorialWindow.xaml 的互動邏輯
    /// </summary>
    public partial class SensorTutorialWindow : Window
    {
        private IDisplayModel _displayModel;
        private ICalibratorConfig _calibratorConfig;
        private ILogger? _logger;

        public SensorTutorialWindow(IDisplayModel displayModel, ICalibratorConfig? calibratorConfig = null, ILogger? logger = null)
        {
            InitializeComponent();
            _displayModel = displayModel;

            // Without a config the box is sized for I1DisplayPro.
            if (calibratorConfig != null)
            {
                _calibratorConfig = calibratorConfig;
            }
            else
            {
                _calibratorConfig = new I1DisplayProConfig();
            }

            _logger = logger;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded because PresentationSource.FromVisual needs a window that has been
            // shown.
            UpdateMonitorParameter();
        }

        private void Button_CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void UpdateMonitorParameter()
        {
            //定义变量
            var scaleFactor = 1.0;
            double width = 50, height = 50;
            this.WindowState = WindowState.Normal;
            Window wind = Window.GetWindow(this);
            PresentationSource source = PresentationSource.FromVisual(wind);
            // M11 is the horizontal device scale of the window's current monitor, e.g. 1.5 at 144
            // DPI; it converts the display's pixel origin into device-independent units.
            scaleFactor = source.CompositionTarget.TransformToDevice.M11;
            _logger?.LogInformation($"Inital Position Top: {this.Top}, Left: {this.Left}, scaleFactor: {scaleFactor}");

            //移动到显示器
            System.Windows.Rect position = _displayModel.GetDisplayArea();
            // The window is moved one pixel inside the target display's area while normal, so
            // maximizing afterwards fills that display.
            this.Top = (position.Top + 1) / scaleFactor;
            this.Left = (position.Left + 1) / scaleFactor;
            this.WindowState = WindowState.Maximized;
            // From here the display's own scaling factor replaces the window's.
            scaleFactor = _displayModel.GetScalingFactor();
            _logger?.LogInformation($"Move to Top: {this.Top}, Left: {this.Left}");

            //计算感应器窗口大小
            width = _calibratorConfig.GetCalibratorWidth();
            height = _calibratorConfig.GetCalibrtorHeight();
            // Pixels per physical unit times calibrator size, divided by scaling: 3840 px over a
            // PhysicWidth of 600 with a width of 50 at scale 2 gives 3840 / 600 * 50 / 2 = 160;
            // PhysicWidth and the calibrator size must use the same unit.
            double widthQuadrant = (position.Right - position.Left) / _displayModel.PhysicWidth * width / scaleFactor;
            double heightQuadrant = (position.Bottom - position.Top) / _displayModel.PhysicHeight * height / scaleFactor;
            Grid_ControlBox.Height = heightQuadrant;
            Grid_ControlBox.Width = widthQuadrant;
        }
    }
}
