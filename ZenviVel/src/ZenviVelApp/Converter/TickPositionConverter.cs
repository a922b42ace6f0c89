/*
 * Turns a slider value into its fraction of the way from minimum to maximum, clamped to 0 to 1.
 * The multi-binding must pass value, maximum and minimum in that order as doubles, or the result
 * is 0.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    public class TickPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double sliderValue;
            double maximum;
            double minimum;

            if (values.Length < 3 ||
                !(values[0] is double) ||
                !(values[1] is double) ||
                !(values[2] is double))
            {
                return 0d;
            }

            sliderValue = (double)values[0];
            maximum = (double)values[1];
            minimum = (double)values[2];

            // Example: 170 in a 40 to 300 range gives 0.5. When maximum equals minimum, a value at
            // the minimum gives NaN, which Math.Max and Math.Min pass through.
            double result = (sliderValue - minimum) / (maximum - minimum);

            result = Math.Max(result, 0);
            result = Math.Min(result, 1);

            return result;
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
