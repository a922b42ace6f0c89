/*
 * A templated control for a single tick that carries a string value and a highlight flag for its
 * style to show.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.CustomComponent
{
    public class EnhancedTicks : Control
    {
        /// <summary>
        /// Overriding the default style key makes WPF look up a default style keyed to
        /// EnhancedTicks; without one the control would get no template and render nothing.
        /// </summary>
        static EnhancedTicks()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EnhancedTicks), new FrameworkPropertyMetadata(typeof(EnhancedTicks)));
        }

        /// <summary>
        /// Held as a string that defaults to "0", so callers pass already formatted text and not a
        /// number.
        /// </summary>
        public static readonly DependencyProperty TickValueProperty =
                  DependencyProperty.Register("TickValue", typeof(string), typeof(EnhancedTicks),
                      new PropertyMetadata("0"));

        public string TickValue
        {
            get { return (string)GetValue(TickValueProperty); }
            set { SetValue(TickValueProperty, value); }
        }


        public static readonly DependencyProperty IsHightLightProperty =
                 DependencyProperty.Register("IsHightLight", typeof(bool), typeof(EnhancedTicks),
                     new PropertyMetadata(false));

        public bool IsHightLight
        {
            get { return (bool)GetValue(IsHightLightProperty); }
            set { SetValue(IsHightLightProperty, value); }
        }

    }
}
