/*
 * Maps the PQ SDR slider, which starts at 0, to brightness: 0 to 150 is squeezed into 40 to 150 by
 * a factor of 11/15, and higher values pass through.
 */
using System;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
	[ValueConversionAttribute(typeof(double), typeof(double))]
	public class PQSeriesrightnessValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			double result = 0;

			if ((double)value < 150)
			{
				// Example: 0 gives 40, 75 gives 95, and the line reaches 150 at 150.
				result = 40 + (((double)value) / 15) * 11;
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

			if (value is string)
			{
				// Unparsable text becomes 0, which ConvertBack returns as about -54.5.
				if (!Double.TryParse(value as string, out value1))  // Attempt conversion
					value1 = 0;  // On failure set to 0
			}
			else if (value is double)
				value1 = (double)value;

			if (value1 < 150)
			{
				result = (value1 - 40) * 15 / 11;
			}
			else
			{
				result = value1;
			}

			return result;
		}
	}
}
