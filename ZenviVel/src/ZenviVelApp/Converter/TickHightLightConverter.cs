/*
 * Decides whether a slider tick is highlighted by comparing the slider value with the tick's
 * fractional place on the track. That place lies between 0 and 1 for valid indexes, so the slider
 * value must come on the same 0 to 1 scale.
 */
using System.Windows;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    public class TickHightLightConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double sliderValue;
            int tickValue;
            int tickCount;

            if (values.Length < 3 ||
                !(values[0] is double) ||
                !(values[1] is int) ||
                !(values[2] is int))
            {
                return false;
            }

            sliderValue = (double)values[0];
            tickValue = (int)values[1];
            tickCount = (int)values[2];

            // At least two ticks are needed so that count - 1 is never zero; missing or wrongly
            // typed inputs also give false.
            if (tickCount < 2)
                return false;

            // Example: with 5 ticks, tick 2 sits at 0.5 and lights once the value reaches 0.5.
            double position = (double)tickValue / (tickCount - 1);
            if (sliderValue >= position)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
