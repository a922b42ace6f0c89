using System;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    /// <summary>
    /// Maps a DICOM slider position to brightness; below 300 the scale is compressed, from 300 up
    /// it is one to one.
    /// </summary>
    [ValueConversionAttribute(typeof(double), typeof(double))]
    public class PQSeriesDICOMBrightnessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = 0;

            if ((double)value < 300)
            {
                // Example: 150 gives 200 and 285 gives 290, so the scale meets 300 at 300.
                result = 200 + (((double)value - 150) / 1.5);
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
				// An unparsable string falls back to 150, which is the DICOM slider minimum.
				if (!Double.TryParse(value as string, out value1))  // Attempt conversion
					value1 = 150;  // On failure set to 150
			}
			else if (value is double)
				value1 = (double)value;

			if (value1 < 300)
			{
				// This multiplies by 1.5 where Convert divides by 1.5, so a round trip through both
				// returns the starting value.
				result = 150 + ((value1 - 200) * 1.5);
			}
			else
			{
				result = value1;
			}

			return result;
		}
    }
}
