/*
 * Converts values for WPF bindings in the calibration UI: slider positions and labels, gamut and
 * calibrator names, bool inversion, step-indicator layout and state, and brightness mappings for
 * several models. Each class is a self-contained IValueConverter or IMultiValueConverter. None
 * holds state except the read-only reference table in BrightnessMinConverter. The brightness
 * converters pair a piecewise Convert with a ConvertBack that inverts the same formula, so a
 * two-way binding round-trips. Every brightness ConvertBack accepts either a string or a double.
 * Several HDR converters use -1 as an out-of-range marker, which ConvertBack turns into a fixed
 * value.
 */
using ZenviVel.CustomComponent;
using ZenviVel.DataType;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    /// <summary>
    /// Maps a whole-number slider position to one of seven fixed reference values and back, so
    /// positions 0 to 6 each select one table entry.
    /// </summary>
    public class BrightnessMinConverter : IValueConverter
    {
        /// <summary>
        /// Kept in ascending order; the slider position is the index into this table, so inserting
        /// or reordering entries changes what every existing position means.
        /// </summary>
        private static readonly double[] ReferenceValues = { 0, 0.8, 1, 1.2, 2, 3, 4 };

        /// <summary>
        /// 將滑桿數值轉成最接近的參考亮度值
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing as double throws InvalidCastException unless the bound value is a boxed
            // double, so the source must be a double property.
            double inputValue =(double)value;
            // The cast truncates toward zero, so 2.7 selects index 2 (value 1), and -0.5 also
            // becomes index 0.
            int index = (int)inputValue;

            if (index >= 0 && index < ReferenceValues.Length)
                return ReferenceValues[index];

            // Positions outside 0 to 6, such as 7 or -1, fall back to 1.2, which is the entry at
            // index 3.
            return 1.2; // 預設值
        }

        /// <summary>
        /// 將參考亮度值反轉換成滑桿位置（index）
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int closestIndex = 0;
            double inputValue = (double)value;
            // The nearest-match search is seeded with index 0. A later entry replaces the best
            // match only when it is strictly closer, so a tie keeps the lower index: 2.5 is 0.5
            // from both 2 and 3, and it yields index 4.
            double closestDiff = Math.Abs(ReferenceValues[0] - inputValue);

            for (int i = 1; i < ReferenceValues.Length; i++)
            {
                double refValue = ReferenceValues[i];
                double diff = Math.Abs(refValue - inputValue);

                if (diff < closestDiff)
                {
                    closestDiff = diff;
                    closestIndex = i;
                }
            }

            // Boxed as a double so that Convert's unboxing cast accepts the position when it comes
            // back in.
            return (double)closestIndex;
        }
    }
    /// <summary>
    /// Builds the label text for an EnhancedSliderBar. The raw slider value goes through the
    /// slider's own ValueConverter and is formatted, except at the ends, where tick labels take
    /// over.
    /// </summary>
    public class EnhacedSliderValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Until the bindings supply both a double and the slider,
            // DependencyProperty.UnsetValue makes the binding fall back instead of showing a
            // partial result.
            if (values.Length < 2 || !(values[0] is double raw) || !(values[1] is EnhancedSliderBar slider))
                return DependencyProperty.UnsetValue;

            var converter = slider.ValueConverter;
            // A label is produced only when the slider's converter yields a double; any other
            // result, including null, gives an empty string, even at the ends.
            if (converter.Convert(raw, targetType, null, culture) is double converted)
            {
                // At or below Minimum the first tick label replaces the number, and at or above
                // Maximum the last one does; an empty TickLabels sequence gives "" through the
                // default argument.
                if (raw <= slider.Minimum && slider.TickLabels != null) return slider.TickLabels.FirstOrDefault("");
                if (raw >= slider.Maximum && slider.TickLabels != null) return slider.TickLabels.LastOrDefault("");
                // Precision sets the number of fixed-point digits: with Precision 1, a converted
                // 70 shows as "70.0". The current thread culture, not the culture argument, picks
                // the decimal separator.
                return converted.ToString($"F{slider.Precision}");
            }

            return "";
            
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Gives the display name of a Gamut value and supports one direction only.
    /// </summary>
    [ValueConversion(typeof(Gamut), typeof(string))]
    public class GamutToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding this to a non-string target property throws instead of returning a name.
            if (targetType != typeof(string))
                throw new InvalidOperationException("The target must be a string");

            // Unboxing throws for null or for a non-Gamut value. sRGB and Rec_709 share one label,
            // and any enum value not listed gets the default text.
            return ((Gamut)value) switch
            {
                Gamut.Adobe_RGB => "Adobe RGB",
                Gamut.DCI_P3 => "DCI-P3",
                Gamut.BT_2020 => "BT. 2020",
                Gamut.sRGB => "sRGB/BT. 709",
                Gamut.Rec_709 => "sRGB/BT. 709",
                Gamut.Panel_Native => "Native",
                Gamut.EBU => "EBU",
                Gamut.SMPTE_C => "SMPTE-C",
                _ => "Unkonwn",
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }


    }
    /// <summary>
    /// Shows a calibrator list entry by its name; the configs expose the name only through
    /// GetCalibratorName().
    /// </summary>
    public class CalibratorNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast with a null-conditional call yields null for anything that is not an
            // ICalibratorConfig, including null itself.
            return (value as Calibrator.ICalibratorConfig)?.GetCalibratorName();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Negates a bool in both directions, so a two-way binding stays consistent; non-bool values,
    /// including null, pass through unchanged.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b) return !b;
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b) return !b;
            return value;
        }
    }


   


    
    /// <summary>
    /// Aligns the items of a step indicator: the first item to the left edge, the last to the
    /// right, and the rest to the center.
    /// </summary>
    public class StepItemContentAlignmentConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Center is the fallback while the index or the ItemsControl is not yet bound.
            if (values.Length < 2 || !(values[0] is int index) || !(values[1] is System.Windows.Controls.ItemsControl itemsControl))
                return HorizontalAlignment.Center;

            int count = itemsControl.Items.Count;

            // The first check wins, so a lone item (count 1, index 0) is left-aligned.
            if (index == 0)
                return HorizontalAlignment.Left;
            // Indices outside 0 to count-1 fall through to Center.
            if (index == count - 1)
                return HorizontalAlignment.Right;
            return HorizontalAlignment.Center;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Derives each step item's Done, Process or Standby state from the current step and the item's
    /// position.
    /// </summary>
    public class StepStateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Missing or non-int inputs yield Standby.
            if (values.Length < 2 || !(values[0] is int currentStep) || !(values[1] is int itemIndex))
                return StepState.Standby;

            // currentStep is compared with the item index plus one; with currentStep 3, the item
            // of index 2 is Process, 0 to 1 are Done, and 3 and above are Standby.
            int itemStep = itemIndex + 1; // 因為 step 從 0 開始，所以要 +1 來對應
            if (currentStep > itemStep) return StepState.Done;
            if (currentStep == itemStep) return StepState.Process;
            return StepState.Standby;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Shifts a zero-based step index to the one-based number shown and back: step 0 displays as 1,
    /// and 1 converts back to 0. Non-int values pass through unchanged.
    /// </summary>
    [ValueConversion(typeof(int), typeof(int))]
    public class StepNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int step)
            {
                return step + 1;
            }
            return value; 
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int step)
            {
                return step + -1;
            }
            return value;
        }
    }

    /// <summary>
    /// Values below 100 map linearly by 40 + (x - 50) × 1.2, and values of 100 or more pass
    /// through. The two pieces meet at 100, because 40 + 50 × 1.2 = 100, so the mapping has no
    /// jump.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PA24US_SDR_BrightnessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;

            // Unboxing throws unless a boxed double is bound. Traces: 50 gives 40, and 75 gives
            // 70.
            if ((double)value < 100)
            {
                result = 40d + ((double)value - 50d) * 1.2;
            }
            else
            {
                result = (double)value;
            }


            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;
            // Strings are parsed with the current culture. Text that fails to parse, and any value
            // that is neither a string nor a double, leave result at 0.
            if (value is string)
            {
                if (!double.TryParse(value as string, out result))
                {
                    result = 0;
                }
            }

            if (value is double) result = (double)value;
            // Testing the already-converted value works because both pieces meet at 100. Traces:
            // 70 comes back as (70 - 40) × 5/6 + 50 = 75, and 0 comes back as about 16.67.
            if (result < 100)
            {
                result = (result - 40d) * 5d / 6d + 50d;
            }
            return result;
        }
    }
    //40+(x-50)*1.2
    //(x-40)*5/6+50
    [ValueConversion(typeof(double), typeof(double))]
    public class PA27DCEBrightnessValueConverter : IValueConverter
    {
        /// <summary>
        /// Uses the same piecewise mapping as PA24US_SDR_BrightnessValueConverter, but values below
        /// 100 are rounded to a whole number with round-half-to-even. For example, 51 gives 41.2
        /// and is shown as 41.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if ((double)value < 100)
                return Math.Round(40d + ((double)value - 50d) * 1.2, 0);
            else
                return (double)value;
        }

        /// <summary>
        /// The inverse is applied without rounding, so 41 returns about 50.83 rather than 51; a
        /// round trip through a rounded value need not return the starting number.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;
            if (value is string)
            {
                if (!double.TryParse(value as string, out result))
                {
                    result = 0;
                }
            }

            if (value is double) result = (double)value;


            if (result < 100)
            {
                return 50 + (result - 40) * 5d / 6d;
            }
            else
                return result;
        }
    }
    /// <summary>
    /// Values up to 350 pass through unchanged, and anything above becomes -1. ConvertBack turns
    /// every negative into 360, so 400 goes to -1 and then comes back as 360.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PA27DCEHDRBrightnessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;

            result = (double)value;

            if (result > 350)
            {

                result = -1;
            }


            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            double result = 0;
            // Unparsable text and inputs of other types become 0, which passes back unchanged
            // because only negatives are remapped.
            if (value is string)
            {
                if (!double.TryParse(value as string, out result))
                {
                    result = 0;
                }
            }
            if (value is double) result = (double)value;
            if (result < 0)
            {
                result = 360;
            }
            return result;
        }
    }
    /// <summary>
    /// Uses the same formulas as PA27DCEBrightnessValueConverter: rounding below 100 in Convert, an
    /// unrounded inverse in ConvertBack, and pass-through from 100 up.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PA27UCXBrightnessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if ((double)value < 100)
                return Math.Round(40d + ((double)value - 50d) * 1.2, 0);
            else
                return (double)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;
            if (value is string)
            {
                if (!double.TryParse(value as string, out result))
                {
                    result = 0;
                }
            }

            if (value is double) result = (double)value;
            if (result < 100)
            {
                return 50 + (result - 40) * 5d / 6d;
            }
            else
                return result;
        }
    }
    /// <summary>
    /// Below 400, x maps to 300 + (x - 200) / 2, and 400 or more passes through; any result above
    /// 1000 then becomes -1. Traces: 200 gives 300, 300 gives 350, and the two pieces meet at 400.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PA27UCXHDRBrightnessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;

            if ((double)value < 400)
            {
                result = 300 + (((double)value - 200) / 20 * 10);
            }
            else
            {
                result = (double)value;
            }

            // The -1 check runs after the mapping, so it only affects pass-through values: 1200
            // becomes -1.
            if (result > 1000)
                result = -1;

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;
            double valueAsNumber = 0;
            if (value is string)
            {
                if (!double.TryParse(value as string, out valueAsNumber))
                {
                    valueAsNumber = 0;
                }
            }
            if (value is double) valueAsNumber = (double)value;

            // Negatives, including the -1 marker, come back as 1200. Convert maps 1200 to -1
            // again, so the marker survives repeated round trips.
            if (valueAsNumber < 0)
            {
                result = 1200;
            }
            else if ((double)valueAsNumber < 400)
            {
                // Inverts the lower piece: 350 gives (350 - 300) × 2 + 200 = 300. Unparsable text
                // and other types arrive as 0 and land here as -400.
                result = (valueAsNumber - 300) * 2 + 200;
            }
            else
            {
                result = (double)valueAsNumber;
            }

            return result;
        }
    }
    /// <summary>
    /// Uses the same formulas as PA27DCEBrightnessValueConverter, rounding only in the Convert
    /// direction below 100.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PA32DCBrightnessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if ((double)value < 100)
                return Math.Round(40d + ((double)value - 50d) * 1.2, 0);
            else
                return (double)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;
            if (value is string)
            {
                if (!double.TryParse(value as string, out result))
                {
                    result = 0;
                }
            }

            if (value is double) result = (double)value;

            if ((double)result < 100)
            {
                return 50 + ((double)result - 40) * 5d / 6d;
            }
            else
                return result;
        }
    }
    /// <summary>
    /// Values up to 500 pass through, and anything above becomes -1. ConvertBack maps every
    /// negative to 500, so 600 comes back as 500 while 500 itself is unchanged.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PA32DCHDRBrightnessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;

            result = (double)value;

            if (result > 500)
            {

                result = -1;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;
            if (value is string)
            {
                if (!double.TryParse(value as string, out result))
                {
                    result = 0;
                }
            }
            if (value is double) result = (double)value;
            if (result < 0)
            {
                result = 500;
            }
            return result;
        }
    }
    /// <summary>
    /// Below 100, x maps to 40 + 0.6x, which reaches 100 at x = 100 and joins the pass-through
    /// range without a jump; ConvertBack inverts it with (r - 40) × 5/3.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PA32UCGBrightnessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //(x-40)*5/3
            double result = 0;
            if ((double)value < 100)
            {
                // Traces: 50 gives 40 + 50 / 5 × 3 = 70, and 0 gives 40.
                result = 40d + (double)value / 5d * 3d;
            }
            else
            {
                result = (double)value;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;

            if (value is string)
            {
                if (!double.TryParse(value as string, out result))
                {
                    result = 0;
                }
            }

            if (value is double) result = (double)value;
            // The inverse of 70 is (70 - 40) × 5/3 = 50. Unparsable text and other types give 0,
            // which maps to about -66.67.
            if (result < 100)
            {
                result = (result - 40d) * 5d / 3d;
            }
            return result;
        }
    }
    /// <summary>
    /// Uses the same formulas and the same -1 and 1200 marker handling as
    /// PA27UCXHDRBrightnessValueConverter.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PA32UCGHDRBrightnessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;

            if ((double)value < 400)
            {
                result = 300 + (((double)value - 200) / 20 * 10);
            }
            else
            {
                result = (double)value;
            }
            if (result > 1000)
                result = -1;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;
            double valueAsNumber = 0;
            if (value is string)
            {
                if (!double.TryParse(value as string, out valueAsNumber))
                {
                    valueAsNumber = 0;
                }
            }
            if (value is double) valueAsNumber = (double)value;
            if (valueAsNumber < 0)
            {
                result = 1200;
            }
            else if ((double)valueAsNumber < 400)
            {
                result = (valueAsNumber - 300) * 2 + 200;
            }
            else
            {
                result = (double)valueAsNumber;
            }

            return result;
        }
    }
    /// <summary>
    /// Below 150, x maps to 40 + x × 11/15, which gives 150 at x = 150 and so joins the
    /// pass-through range; ConvertBack inverts it with (r - 40) × 15/11.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PA32UCXBrightnessValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //(x-40)*15/11
            double result = 0;
            if ((double)value < 150)
            {
                // Traces: 75 gives 40 + 55 = 95, and 0 gives 40.
                result = 40d + (double)value / 15d * 11d;
            }
            else
            {
                result = (double)value;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;

            if (value is string)
            {
                if (!double.TryParse(value as string, out result))
                {
                    result = 0;
                }
            }

            if (value is double) result = (double)value;
            // 95 comes back as (95 - 40) × 15/11 = 75. A failed parse leaves 0, giving about
            // -54.55.
            if (result < 150)
            {
                result = (result - 40d) * 15d / 11d;
            }
            return result;
        }
    }
}
