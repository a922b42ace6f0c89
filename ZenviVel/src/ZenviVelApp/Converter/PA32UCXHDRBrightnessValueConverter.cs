/*
 * Converts between HDR slider positions and brightness numbers: below 400 the scale is halved
 * around 300, above it they match, and results over 1000 become -1. ConvertBack undoes the lower
 * piece and turns any negative into 1200.
 */
using System;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    [ValueConversion(typeof(double), typeof(double))]
    public class PA32UCXHDRBrightnessValueConverter : IValueConverter
    {
        /// <summary>
        /// The value must be a boxed double, since the cast throws for anything else.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = 0;

            if (((double)value) < 400)
            {
                // Example: 200 gives 300 and 399 gives 399.5, so the two pieces meet at 400.
                result = 300 + (((double)value - 200) / 20) * 10;
            }
            else
            {
                result = (double)value;
            }

            if(result > 1000)
                result = -1;

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
			double result = 0;
			double value1 = 0;

			if (value is string)
			{
				if (!Double.TryParse(value as string, out value1))  // Attempt conversion
					value1 = 0;  // On failure set to 0
			}
			else if (value is double)
				value1 = (double)value;

			if (value1 < 0)
			{
				result = 1200;
			}
			else if (((double)value1) < 400)
			{
				result = (value1 - 300) * 2 + 200;
			}
			else
			{
				result = (double)value1;
			}

			return result;
		}
    }
}
