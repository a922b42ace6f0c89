/*
 * Holds one brightness slider's range, tick labels and converter; unless set, it spans 100 to 600
 * with no ticks and no converter.
 */
using System.Collections.Generic;
using System.Windows.Data;

namespace ZenviVel.CalibrationSetting
{
    public class BrightnessSliderSettings
    {
        public IValueConverter BrightnessConverter { get; set; }
        public IEnumerable<string> Ticks { get; set; } = new List<string>();
        public double Min { get; set; } = 100;
        public double Max { get; set; } = 600;
    }
}
