using System;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    /// <summary>
    /// HDR slider with ticks 300 to 600, then "Max" at 700. Up to 600 the slider position is the
    /// brightness; past it the result is -1, the maximum brightness, which ConvertBack puts back
    /// on the "Max" tick.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PA32UCE_HDR_BrightnessValueConverter : LinearBrightnessValueConverter
    {
        private readonly double _lastTick;
        private readonly double _maxTick;

        public PA32UCE_HDR_BrightnessValueConverter() : this(600, 700) { }

        protected PA32UCE_HDR_BrightnessValueConverter(double lastTick, double maxTick)
        {
            _lastTick = lastTick;
            _maxTick = maxTick;
        }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value > _lastTick ? -1.0 : (double)value;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = (double)base.ConvertBack(value, targetType, parameter, culture);
            return result < 0 ? _maxTick : result;
        }
    }
}
