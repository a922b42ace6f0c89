/*
 * Extends Slider with a Precision count, a value converter and a list of tick label strings, all
 * stored as dependency properties so markup can bind to them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.CustomComponent
{
    public class EnhancedSliderBar : System.Windows.Controls.Slider
    {
        

        /// <summary>
        /// The field name is misspelled, but bindings use the registered name "Precision". It
        /// defaults to 0.
        /// </summary>
        public static readonly DependencyProperty PrecisionProverty =
                          DependencyProperty.Register("Precision", typeof(int),
                              typeof(EnhancedSliderBar), new PropertyMetadata(0));

        public int Precision
        {
            get { return (int)GetValue(PrecisionProverty); }
            set { SetValue(PrecisionProverty, value); }
        }

        /// <summary>
        /// The converter given as the default is a single instance shared by every slider that does
        /// not set its own.
        /// </summary>
        public static readonly DependencyProperty ValueConverterProverty =
                          DependencyProperty.Register("ValueConverter", typeof(System.Windows.Data.IValueConverter),
                              typeof(EnhancedSliderBar), new PropertyMetadata(new ZenviVel.ZenviVelApp.Converter.LinearBrightnessValueConverter()));

        public System.Windows.Data.IValueConverter ValueConverter
        {
            get { return (System.Windows.Data.IValueConverter)GetValue(ValueConverterProverty); }
            set { SetValue(ValueConverterProverty, value); }
        }

        /// <summary>
        /// No metadata is given, so TickLabels is null until it is set.
        /// </summary>
        public static readonly DependencyProperty TickLabelsProperty =
            DependencyProperty.Register(nameof(TickLabels), typeof(IEnumerable<string>), typeof(EnhancedSliderBar));

        /// <summary>
        /// The attribute lets a plain attribute string in markup be turned into the label sequence
        /// by TickLabelTypeConverter.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(ZenviVel.ZenviVelApp.Converter.TickLabelTypeConverter))]
        public IEnumerable<string> TickLabels
        {
            get { return (IEnumerable<string>)GetValue(TickLabelsProperty); }
            set { SetValue(TickLabelsProperty, value); }
        }
    }
}
