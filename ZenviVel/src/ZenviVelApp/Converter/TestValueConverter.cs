/*
 * Maps 0 to 150 onto 40 to 150 and passes larger values through, with ConvertBack undoing the
 * lower piece; anything not a double, null included, gives 40 forward and 0 back.
 */
using System;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    [ValueConversionAttribute(typeof(double), typeof(double))]
    public class TestValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? realValue = value as double?;
            if (realValue == null)
            {
                return 40d;
            }

            // 40 - 150                
            if (realValue <= 0)
            {
                return 40d;
            }

            if (realValue <= 150)
            {
                // Example: 75 gives 95 and 150 gives 150, so the line meets the pass-through
                // branch; zero or below has already returned 40.
                return 40 + realValue * (150 - 40) / 150;
            }

            return realValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double? realValue = value as double?;
            if (realValue == null)
            {
                return 0d;
            }

            if (realValue <= 150)
            {
                // Inputs below 40 come back negative; for example, 20 gives about -27.3.
                return (realValue - 40) * 150 / (150 - 40);
            }

            return realValue;
        }
    }
}
