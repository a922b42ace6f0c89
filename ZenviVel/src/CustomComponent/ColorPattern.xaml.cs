/*
 * Provides a user control that shows a message inside a bordered pattern area, with faint corner
 * marks drawn in code on the named HintCanvas element. The dependency properties hold the message,
 * its font and color, the border settings and the hint sides. The constructor makes the control
 * its own DataContext, so bindings in the markup resolve against these properties. PatternHint and
 * PatternMessage share one change callback. Each time either value changes, the callback clears
 * HintCanvas and rebuilds the marks from the current PatternHint, so marks never pile up across
 * changes.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ZenviVel.CustomComponent
{
    /// <summary>
    /// ColorPattern.xaml 的互動邏輯
    /// </summary>
    public partial class ColorPattern : UserControl
    {
        /// <summary>
        /// Thickness is used here only as four flags, one per side: any nonzero value turns that
        /// side's marks on, including negative ones. The default of all zeros draws no marks, and
        /// because the callback runs only on a change, a new control starts with none.
        /// </summary>
        public static readonly DependencyProperty PatternHintProperty =
                                  DependencyProperty.Register("PatternHint", typeof(Thickness), typeof(ColorPattern),
                                  new PropertyMetadata(new Thickness(0, 0, 0, 0), new PropertyChangedCallback(OnPatternSizePropertyChanged)));

        public Thickness PatternHint
        {
            get { return (Thickness)GetValue(PatternHintProperty); }
            set { SetValue(PatternHintProperty, value); }
        }

        /// <summary>
        /// PatternMessage shares the hint callback, so setting a new message also clears and
        /// redraws the marks from the unchanged PatternHint.
        /// </summary>
        public static readonly DependencyProperty PatternMessageProperty =
                                  DependencyProperty.Register("PatternMessage", typeof(string), typeof(ColorPattern),
                                  new PropertyMetadata("", new PropertyChangedCallback(OnPatternSizePropertyChanged)));

        public string PatternMessage
        {
            get { return (string)GetValue(PatternMessageProperty); }
            set { SetValue(PatternMessageProperty, value); }
        }

        /// <summary>
        /// The default brush is built once at registration from a hex string and is shared by every
        /// instance that does not set its own.
        /// </summary>
        public static readonly DependencyProperty PatternMessageForegroundProperty =
                          DependencyProperty.Register("PatternMessageForeground", typeof(Brush), typeof(ColorPattern),
                          new PropertyMetadata(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#CDAC83"))));

        public Brush PatternMessageForeground
        {
            get { return (Brush)GetValue(PatternMessageForegroundProperty); }
            set { SetValue(PatternMessageForegroundProperty, value); }
        }

        public static readonly DependencyProperty PatternMessageFontSizeProperty =
                          DependencyProperty.Register("PatternMessageFontSize", typeof(double), typeof(ColorPattern),
                          new PropertyMetadata((double)72));

        public double PatternMessageFontSize { 
            get { return (double)GetValue(PatternMessageFontSizeProperty); }
            set { SetValue(PatternMessageFontSizeProperty, value); }
        }

        public static readonly DependencyProperty PatternBorderBrushProperty =
                          DependencyProperty.Register("PatternBorderBrush", typeof(Brush), typeof(ColorPattern),
                          new PropertyMetadata(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333845"))));

        public Brush PatternBorderBrush { 
            get { return (Brush)GetValue(PatternBorderBrushProperty); }
            set { SetValue(PatternBorderBrushProperty, value); }
        }

        /// <summary>
        /// This property is an int, unlike the double-based thickness values WPF uses elsewhere, so
        /// bindings must supply whole numbers.
        /// </summary>
        public static readonly DependencyProperty PatternBorderThicknessProperty =
                          DependencyProperty.Register("PatternBorderThickness", typeof(int), typeof(ColorPattern),
                          new PropertyMetadata(4));
             
        public int PatternBorderThickness { 
            get { return (int)GetValue(PatternBorderThicknessProperty); }
            set { SetValue(PatternBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Defaults to false; no code in this class reads it.
        /// </summary>
        public static readonly DependencyProperty ShowMCA02Property = DependencyProperty.Register("ShowMCA02", typeof(bool), typeof(ColorPattern),
                          new PropertyMetadata(false));

        public bool ShowMCA02 { 
            get { return (bool)GetValue(ShowMCA02Property); }
            set { SetValue(ShowMCA02Property, value); }
        }


        public ColorPattern()
        {
            InitializeComponent();
            // Setting DataContext to the control itself replaces any inherited DataContext, so a
            // caller that binds properties on this control must give an explicit source.
            DataContext = this;
            // Set after InitializeComponent, so this white brush overrides a Foreground set in the
            // control's own markup, though not one set later by the caller.
            Foreground = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// Rebuilds the hint marks and adds at most eight rectangles, two for each nonzero side.
        /// Top and Bottom each add a pair of 4x16 vertical bars placed 20 in from the left and
        /// right edges. Left and Right each add a pair of 16x4 horizontal bars placed 20 in from
        /// the top and bottom edges. For example, new Thickness(1, 0, 0, 1) sets Left and Bottom,
        /// so four rectangles are drawn. All marks use the same dark blue at 0.35 opacity.
        /// </summary>
        private static void OnPatternSizePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if(source is ColorPattern newPattern)
            {
                // Clearing first is what lets the marks follow the current PatternHint; without it
                // every change would add more rectangles on top of the old ones.
                newPattern.HintCanvas.Children.Clear();

                if(newPattern.PatternHint.Top != 0)
                {
                    newPattern.HintCanvas.Children.Add(new Rectangle()
                    {
                        Fill = new SolidColorBrush(Color.FromRgb(35, 39, 114)),
                        Opacity = 0.35,
                        Margin = new Thickness(20, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Width = 4,
                        Height = 16,

                    });

                    newPattern.HintCanvas.Children.Add(new Rectangle()
                    {
                        Fill = new SolidColorBrush(Color.FromRgb(35, 39, 114)),
                        Opacity = 0.35,
                        Margin = new Thickness(0, 0, 20, 0),
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Top,
                        Width = 4,
                        Height = 16,

                    });
                }

                if (newPattern.PatternHint.Bottom != 0)
                {
                    newPattern.HintCanvas.Children.Add(new Rectangle()
                    {
                        Fill = new SolidColorBrush(Color.FromRgb(35, 39, 114)),
                        Opacity = 0.35,
                        Margin = new Thickness(20, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Width = 4,
                        Height = 16,

                    });

                    newPattern.HintCanvas.Children.Add(new Rectangle()
                    {
                        Fill = new SolidColorBrush(Color.FromRgb(35, 39, 114)),
                        Opacity = 0.35,
                        Margin = new Thickness(0, 0, 20, 0),
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Width = 4,
                        Height = 16,

                    });
                }

                if (newPattern.PatternHint.Left != 0)
                {
                    newPattern.HintCanvas.Children.Add(new Rectangle()
                    {
                        Fill = new SolidColorBrush(Color.FromRgb(35, 39, 114)),
                        Opacity = 0.35,
                        Margin = new Thickness(0, 20, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        Width = 16,
                        Height = 4,

                    });

                    newPattern.HintCanvas.Children.Add(new Rectangle()
                    {
                        Fill = new SolidColorBrush(Color.FromRgb(35, 39, 114)),
                        Opacity = 0.35,
                        Margin = new Thickness(0, 0, 0, 20),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Width = 16,
                        Height = 4,

                    });
                }

                if (newPattern.PatternHint.Right != 0)
                {
                    newPattern.HintCanvas.Children.Add(new Rectangle()
                    {
                        Fill = new SolidColorBrush(Color.FromRgb(35, 39, 114)),
                        Opacity = 0.35,
                        Margin = new Thickness(0, 20, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Top,
                        Width = 16,
                        Height = 4,

                    });

                    newPattern.HintCanvas.Children.Add(new Rectangle()
                    {
                        Fill = new SolidColorBrush(Color.FromRgb(35, 39, 114)),
                        Opacity = 0.35,
                        Margin = new Thickness(0, 0, 0, 20),
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Width = 16,
                        Height = 4,
                    });
                }
            }
        }

      
    }
}
