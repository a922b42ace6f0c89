/*
 * Gives the width allotted to one tick label so that all labels together span the slider: the
 * first and last get half a segment and inner ticks a full one. The multi-binding passes width, a
 * FrameworkElement, tick count and tick index, in that order as typed.
 */
using System.Windows;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    public class TicksLengthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double sliderActualWidth;
            FrameworkElement sliderTemplateRoot;
            int tickCount;
            int tickValue;

            if (values.Length < 4 ||
                !(values[0] is double) ||
                !(values[1] is FrameworkElement) ||
                !(values[2] is int) ||
                !(values[3] is int))
            {
                return 0d;
            }

            sliderActualWidth = (double)values[0];
            sliderTemplateRoot = values[1] as FrameworkElement;
            tickCount = (int)values[2];
            tickValue = (int)values[3];

            // Works out to tickCount - 1: two half segments at the ends plus one for each inner
            // tick.
            double ticksTotalLengh = (0.5 + (tickCount - 2) * 1 + 0.5);
            double markerScale = 1.0;

            if (tickCount > 0)
            {
                if ((tickValue == 0) || (tickValue == (tickCount - 1)))
                {
                    markerScale = 0.5;
                }
            }
            else
            {
                return 0d;
            }

            // Example: width 500 and 6 ticks give segments of 100, so ticks 0 and 5 get 50 and
            // ticks 1 to 4 get 100, adding up to 500.
            return sliderActualWidth * (markerScale / ticksTotalLengh);
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
