using System;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    /// <summary>
    /// For sliders whose ticks are evenly spaced from Min: the slider position is the brightness.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class LinearBrightnessValueConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = 0;

            if (value is string)
            {
                if (!Double.TryParse(value as string, out result))  // Attempt conversion
                    result = 0;  // On failure set to 0
            }
            else if (value is double)
                result = (double)value;

            return result;
        }
    }
}
