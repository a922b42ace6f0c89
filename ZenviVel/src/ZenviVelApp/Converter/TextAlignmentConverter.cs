/*
 * Turns a HorizontalAlignment into the matching TextAlignment, mapping Stretch to Justify. Null,
 * other types and undefined enum values all yield Left, and converting back throws
 * NotImplementedException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace ZenviVel.ZenviVelApp.Converter
{
    [ValueConversionAttribute(typeof(System.Windows.HorizontalAlignment), typeof(TextAlignment))]
    public class TextAlignmentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed HorizontalAlignment passes this test; everything else goes straight to
            // the Left fallback below.
            if (value is HorizontalAlignment)
            {
                switch ((HorizontalAlignment)value) // - not a string! 
                {
                    case HorizontalAlignment.Right:
                        return TextAlignment.Right;

                    case HorizontalAlignment.Center:
                        return TextAlignment.Center;

                    case HorizontalAlignment.Left:
                        return TextAlignment.Left;

                    case HorizontalAlignment.Stretch:
                        return TextAlignment.Justify;
                }
            }

            // Also reached by an integer cast to HorizontalAlignment that matches none of the four
            // cases.
            return TextAlignment.Left;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
