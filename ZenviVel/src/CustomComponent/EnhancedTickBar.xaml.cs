/*
 * A user control that exposes a sequence of ticks to display and a current position as bindable
 * dependency properties; its markup handles all rendering.
 */
using System.Windows.Controls;
using System.Windows;

namespace ZenviVel.CustomComponent
{
    /// <summary>
    /// EnhancedTickBar.xaml 的互動邏輯
    /// </summary>
    public partial class EnhancedTickBar : UserControl
    {

        /// <summary>
        /// Typed as the non-generic IEnumerable, so any collection can be bound; it is null until
        /// set.
        /// </summary>
        public static readonly DependencyProperty DisplayTicksProperty =
                 DependencyProperty.Register(nameof(DisplayTicks), typeof(System.Collections.IEnumerable),
                 typeof(EnhancedTickBar));

        public System.Collections.IEnumerable DisplayTicks
        {
            get { 
                return (System.Collections.IEnumerable)GetValue(DisplayTicksProperty); 
            }
            set { 
                SetValue(DisplayTicksProperty, value); 
            }
        }

        /// <summary>
        /// Starts at 0.0 and is held as a double, so it can take fractional positions.
        /// </summary>
        public static readonly DependencyProperty CurrentPositionProperty =
                 DependencyProperty.Register(nameof(CurrentPosition), typeof(double),
                 typeof(EnhancedTickBar), new PropertyMetadata((double)0));

        public double CurrentPosition
        {
            get
            {
                return (double)GetValue(CurrentPositionProperty);
            }
            set
            {
                SetValue(CurrentPositionProperty, value);
            }
        }

        public EnhancedTickBar()
        {
            InitializeComponent();
        }
    }
}
