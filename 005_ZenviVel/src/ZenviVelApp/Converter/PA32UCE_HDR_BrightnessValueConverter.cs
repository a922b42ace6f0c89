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
    public class PA32UCE_HDR_BrightnessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = (double)value;

            if (result > 600)
                result = -1;

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = 0;

            if (value is string)
            {
                if (!Double.TryParse(value as string, out result))  // Attempt conversion
                    result = 0;  // On failure set to 0
            }
            else if (value is double)
                result = (double)value;

            if (result < 0)
                result = 700;

            return result;
        }
    }
}
