/*
 * Maps an SDR slider value to brightness: below 200 the range 0 to 200 is squeezed into 40 to 200,
 * higher values pass through, and ConvertBack inverts the lower piece.
 */
using System;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    [ValueConversionAttribute(typeof(double), typeof(double))]
    public class PA32UCXR_SDR_BrightnessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = 0;

            if ((double)value < 200)
            {
                // Example: 0 gives 40 and 100 gives 120, and the line reaches 200 at 200, joining
                // the pass-through branch.
                result = 40 + (double)value / 1.25;
            }
            else
            {
                result = (double)value;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = 0;
			double value1 = 0;

			// Text that fails to parse, or any type other than string or double, counts as 0,
			// which comes back as -50.
			if (value is string)
			{
				if (!Double.TryParse(value as string, out value1))  // Attempt conversion
					value1 = 0;  // On failure set to 0
			}
			else if (value is double)
				value1 = (double)value;

			if (value1 < 200)
            {
                result = (value1 - 40) * 1.25;
            }
            else
            {
                result = value1;
            }

            return result;
        }
    }
}
