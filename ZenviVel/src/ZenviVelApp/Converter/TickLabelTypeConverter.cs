/*
 * Turns a comma-separated string into a list of trimmed label strings; other source types go to
 * the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace ZenviVel.ZenviVelApp.Converter
{
    public class TickLabelTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string)) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
        {
            if (value is string)
            {
                var list = new List<string>();
                // Example: "40, 100,,150 " gives 40, 100 and 150, but " , " gives two empty
                // strings, because empty pieces are dropped before trimming.
                var items = (value as string).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim());
                foreach (string item in items)
                {
                    list.Add(item);
                }

                return list;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
