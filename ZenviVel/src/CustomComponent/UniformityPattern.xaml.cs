/*
 * Lays out a grid of RowCount by ColumnCount cells and places the ColorPattern element in the cell
 * numbered PatternIndex. Cells are numbered from 1, row by row, in the unrotated layout, and
 * ScreenOrientation rotates that layout. When DisplayHint is true, RefreshPattern also adds dashed
 * divider lines and a number in every cell. A change to a count or to the orientation rebuilds the
 * grid, a change to PatternIndex only moves ColorPattern, and every placement goes through
 * GetRowColumnIndex.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ZenviVel.CustomComponent
{
    /// <summary>
    /// Interaction logic for UniformityPattern.xaml
    /// </summary>
    public partial class UniformityPattern : UserControl
    {
        public UniformityPattern()
        {
            // InitializeComponent creates the named elements ColorPattern and BaseGrid, so it must
            // run before the binding below uses them.
            InitializeComponent();

            // the color pattern follows the Foreground of this control
            Binding bindingForeground = new Binding()
            {
                Source = this,
                Path = new PropertyPath("Foreground"),
                Mode = BindingMode.OneWay
            };
            // Because the binding is one-way from this control, setting Foreground here recolors
            // ColorPattern.
            ColorPattern.SetBinding(Control.ForegroundProperty, bindingForeground);
        }

        /// <summary>
        /// The default is 3, and coercion raises any smaller value to 3. A change coerces
        /// PatternIndex again and rebuilds the grid.
        /// </summary>
        public static readonly DependencyProperty RowCountProperty =
           DependencyProperty.Register("RowCount", typeof(int),typeof(UniformityPattern), new PropertyMetadata(3, OnCurrentPatternSizePropertyChanged, OnCoercePatternSizeProperty));
        public int RowCount
        {
            get => (int)GetValue(RowCountProperty);
            set => SetValue(RowCountProperty, value);
        }

        public static readonly DependencyProperty ColumnCountProperty =
           DependencyProperty.Register("ColumnCount", typeof(int), typeof(UniformityPattern), new PropertyMetadata(3, OnCurrentPatternSizePropertyChanged, OnCoercePatternSizeProperty));
        public int ColumnCount
        {
            get => (int)GetValue(ColumnCountProperty);
            set => SetValue(ColumnCountProperty, value);
        }

        /// <summary>
        /// PatternIndex is 1-based and row-major. With 3 columns, index 5 is row 1, column 1 before
        /// rotation.
        /// </summary>
        public static readonly DependencyProperty PatternIndexProperty =
           DependencyProperty.Register("PatternIndex", typeof(int), typeof(UniformityPattern), new PropertyMetadata(1, OnPatternIndexPropertyChanged, OnCoercePatternIndexProperty));
        public int PatternIndex
        {
            get => (int)GetValue(PatternIndexProperty);
            set => SetValue(PatternIndexProperty, value);
        }

        /// <summary>
        /// The valid values are 0 to 3; anything else is coerced to 0.
        /// </summary>
        public static readonly DependencyProperty ScreenOrientationProperty =
           DependencyProperty.Register("ScreenOrientation", typeof(int), typeof(UniformityPattern), new PropertyMetadata(0, OnScreenOrientationPropertyChanged, OnCoerceOrientationProperty));
        public int ScreenOrientation
        {
            get => (int)GetValue(ScreenOrientationProperty);
            set => SetValue(ScreenOrientationProperty, value);
        }


        public static readonly DependencyProperty DisplayHintProperty =
            DependencyProperty.Register("DisplayHint", typeof(bool), typeof(UniformityPattern), new PropertyMetadata(true, OnDisplayHintPropertyChanged));

        public bool DisplayHint
        {
            get => (bool)GetValue(DisplayHintProperty);
            set => SetValue(DisplayHintProperty, value);
        }
        
        private static void OnCurrentPatternSizePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            UniformityPattern? control = source as UniformityPattern;

            if (control is not null)
            {
                // PatternIndex is clamped before the rebuild so that RefreshPattern places
                // ColorPattern in a cell that exists. For example, index 16 on a 4x4 grid becomes
                // 12 when RowCount drops to 3. If the clamped value differs, the PatternIndex
                // callback also runs.
                control.CoerceValue(PatternIndexProperty);
                control.RefreshPattern();
            }
        }

        private static object OnCoercePatternSizeProperty(DependencyObject sender, object data)
        {
            // There is no upper bound here; 0 and negative values become 3 like any other value
            // below 3.
            int userInput = (int)data;

            // RowCount or ColumnCount must be great or equal than 3 (for Uniformity)
            if (userInput < 3) return 3; else return userInput;
        }

        private static void OnScreenOrientationPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            UniformityPattern? control = source as UniformityPattern;

            if (control is not null)
            {
                // Orientations 1 and 3 swap the row and column definition counts, so the whole
                // grid is rebuilt.
                control.RefreshPattern();
            }
        }

        private static void OnDisplayHintPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            UniformityPattern? control = source as UniformityPattern;

            if (control is not null)
            {
                // With hints on, the message shows the index and the border is removed. With hints
                // off, the message is cleared and a dark border of thickness 4 is drawn.
                // RefreshPattern then adds the hint elements or leaves them out.
                if (control.DisplayHint)
                {
                    control.ColorPattern.PatternMessage = control.PatternIndex.ToString();
                    control.ColorPattern.PatternBorderThickness = 0;
                    control.ColorPattern.PatternBorderBrush = Brushes.Transparent;
                }
                else
                {
                    control.ColorPattern.PatternMessage = "";
                    control.ColorPattern.PatternBorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333845"));
                    control.ColorPattern.PatternBorderThickness = 4;
                }                
                
                control.RefreshPattern();
            }
        }

        private static object OnCoerceOrientationProperty(DependencyObject sender, object data)
        {
            int userInput = (int)data;

            // 0-normal, 1-90°-counterclockwise, 2-180°, 3-270°-counterclockwise (same as 90°-clockwise)
            if (userInput < 0 || userInput > 3) return 0; else return userInput;
        }

        private static void OnPatternIndexPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            UniformityPattern? control = source as UniformityPattern;

            if (control is not null)
            {
                int rowIndex = 0;
                int columnIndex = 0;

                (rowIndex, columnIndex) = control.GetRowColumnIndex(control.PatternIndex);

                Grid.SetRow(control.ColorPattern , rowIndex);
                Grid.SetColumn(control.ColorPattern, columnIndex);

                if (control.DisplayHint)
                {
                    control.ColorPattern.PatternMessage = control.PatternIndex.ToString();
                }
                else
                {
                    control.ColorPattern.PatternMessage = "";
                }
            }
        }

        private static object OnCoercePatternIndexProperty(DependencyObject sender, object data)
        {
            UniformityPattern? control = sender as UniformityPattern;

            // PatternIndex >= 1 and PatternIndex <= RowCount * ColumnCount
            if (control is not null)
            {
                // PatternIndex must be below RowCount * ColumnCount
                if ((int)data < 1)
                {
                    return 1;
                }

                // The clamp uses the counts at the time of coercion; changing RowCount or
                // ColumnCount coerces PatternIndex again.
                if ((int)data > control.RowCount * control.ColumnCount)
                {
                    return control.RowCount * control.ColumnCount;
                }
            }

            // A value on any other sender passes through unchanged. On a 3x4 grid, 0 becomes 1 and
            // 15 becomes 12.
            return data;
        }

        /// <summary>
        /// Only the message text changes; the border and DisplayHint are left as they are.
        /// </summary>
        public void ShowPatternMessage(bool isShow)
        {
            if (isShow)
            {
                this.ColorPattern.PatternMessage = PatternIndex.ToString();
            }
            else
            {
                this.ColorPattern.PatternMessage = "";
            }
        }

        public void RefreshPattern()
        {
            int rowIndex = 0;
            int columnIndex = 0;

            // i advances only when a child is kept, because Remove shifts the later children down.
            // Every child whose exact type is not ColorPattern is removed, so hints from the
            // previous build do not pile up.
            for (int i = 0; i < BaseGrid.Children.Count ;)
            {
                UIElement item = BaseGrid.Children[i];

                if (item.GetType()!=typeof(ColorPattern))
                {
                    BaseGrid.Children.Remove(item);
                }
                else
                {
                    i += 1;
                }
            }

            BaseGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            BaseGrid.VerticalAlignment = VerticalAlignment.Stretch;

            BaseGrid.RowDefinitions.Clear();
            BaseGrid.ColumnDefinitions.Clear();

            // Orientations 1 and 3 transpose the grid. For example, 3 rows by 4 columns become 4
            // rows by 3 columns, matching the mapping in GetRowColumnIndex.
            switch (ScreenOrientation)
            {
                case 0:
                case 2:
                    // 0-normal, 2-180°
                    for (int i = 0; i < RowCount; i++) BaseGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    for (int i = 0; i < ColumnCount; i++) BaseGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    break;
                case 1:
                case 3:
                    // 1-90°-counterclockwise, 3-270°-counterclockwise (same as 90°-clockwise)
                    for (int i = 0; i < ColumnCount; i++) BaseGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    for (int i = 0; i < RowCount; i++) BaseGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    break;
            }

            if (DisplayHint)
            {
                // display hint lines etc
                for (int i = 0; i < RowCount-1; i++)
                {
                    // HCenter
                    Rectangle rectangleHCenter = new Rectangle
                    {
                        Stroke = new SolidColorBrush(Colors.Black), // Line color
                        StrokeThickness = 2, // Line thickness
                        StrokeDashArray = new DoubleCollection { 5, 3.5 }, // make dash cap
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Top,
                        Opacity = 0.2
                    };

                    Grid.SetRow(rectangleHCenter, i);
                    Grid.SetRowSpan(rectangleHCenter, 2);
                    Grid.SetColumn(rectangleHCenter, 0);
                    Grid.SetColumnSpan(rectangleHCenter, ColumnCount);

                    // bind the Visibility property with DisplayHint
                    Binding bindingFunctionVisibility = new Binding()
                    {
                        Source = this,
                        Path = new PropertyPath("DisplayHint"),
                        Mode = BindingMode.OneWay,
                        Converter = new BooleanToVisibilityConverter()
                    };
                    BindingOperations.SetBinding(rectangleHCenter, Rectangle.VisibilityProperty, bindingFunctionVisibility);

                    // Inserting at index 0 keeps every hint element ahead of ColorPattern in
                    // Children. Panel children with equal ZIndex draw in order, so ColorPattern
                    // stays on top.
                    BaseGrid.Children.Insert(0, rectangleHCenter);
                }

                // The loop adds one dashed line for each i from 0 to ColumnCount-2, spanning all
                // rows, likewise inserted ahead of ColorPattern.
                for (int i = 0; i < ColumnCount-1; i++)
                {
                    // VCenter
                    Rectangle rectangleVCenter = new Rectangle
                    {
                        Stroke = new SolidColorBrush(Color.FromRgb(0x14,0x17,0x1d)), // Line color
                        StrokeThickness = 2, // Line thickness
                        StrokeDashArray = new DoubleCollection { 5, 3.5 }, // make dash cap
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        Opacity = 0.2
                    };

                    Grid.SetRow(rectangleVCenter, 0);
                    Grid.SetRowSpan(rectangleVCenter, RowCount);
                    Grid.SetColumn(rectangleVCenter, i);
                    Grid.SetColumnSpan(rectangleVCenter, 2);

                    // bind the Visibility property with DisplayHint
                    Binding bindingFunctionVisibility = new Binding()
                    {
                        Source = this,
                        Path = new PropertyPath("DisplayHint"),
                        Mode = BindingMode.OneWay,
                        Converter = new BooleanToVisibilityConverter()
                    };
                    BindingOperations.SetBinding(rectangleVCenter, Rectangle.VisibilityProperty, bindingFunctionVisibility);

                    BaseGrid.Children.Insert(0, rectangleVCenter);
                }

                // add the pattern index to BaseGrid by Children.Insert(0, ...)
                for (int i = 0; i < RowCount * ColumnCount; i++)
                {
                    TextBlock PatternIndexTextBlock;

                    // draw pattern index
                    PatternIndexTextBlock = new TextBlock
                    {
                        Text = (i + 1).ToString(),
                        Style = Application.Current.Resources[("UniformityPatternIndexStyle")] as Style,
                    };

                    // set Grid.Row and Grid.Column for TextBlock
                    (rowIndex, columnIndex) = GetRowColumnIndex(i+1);

                    Grid.SetRow(PatternIndexTextBlock, rowIndex);
                    Grid.SetColumn(PatternIndexTextBlock, columnIndex);

                    // bind the Visibility property with DisplayHint
                    Binding bindingFunctionVisibility = new Binding()
                    {
                        Source = this,
                        Path = new PropertyPath("DisplayHint"),
                        Mode = BindingMode.OneWay,
                        Converter = new BooleanToVisibilityConverter()
                    };
                    BindingOperations.SetBinding(PatternIndexTextBlock, TextBlock.VisibilityProperty, bindingFunctionVisibility);
                    
                    // add processed TextBlock to BaseGrid
                    BaseGrid.Children.Insert(0, PatternIndexTextBlock);
                }
            }

            // set color pattern location
            (rowIndex, columnIndex) = GetRowColumnIndex(PatternIndex);

            Grid.SetRow(ColorPattern, rowIndex);
            Grid.SetColumn(ColorPattern, columnIndex);
        }

        /// <summary>
        /// The 1-based index is split into an unrotated row and column, then rotated. ColumnCount
        /// is at least 3, so the division is safe. For RowCount 3, ColumnCount 4 and index 2 (row
        /// 0, column 1), orientation 0 gives (0,1), 1 gives (1,2), 2 gives (2,2) and 3 gives (2,0).
        /// </summary>
        private (int rowIndex, int columnIndex) GetRowColumnIndex(int index)
        {
            int row = (index - 1) / ColumnCount;
            int column = (index - 1) % ColumnCount;

            // row and column variable depends on ScreenOrientation
            int rowIndex = 0;
            int columnIndex = 0;

            switch (ScreenOrientation)
            {
                case 0:
                    // normal screen orientation
                    rowIndex = row;
                    columnIndex = column;
                    break;
                case 1:
                    // screen orientation rotate clockwise 90°
                    columnIndex = RowCount - 1 - row;
                    rowIndex = column;
                    break;
                case 2:
                    // screen orientation rotate clockwise 180°
                    rowIndex = RowCount-1-row;
                    columnIndex = ColumnCount-1-column;
                    break;
                case 3:
                    // screen orientation rotate counter clockwise 90°
                    rowIndex = ColumnCount-1-column;
                    columnIndex = row;
                    break;
                // Coercion keeps ScreenOrientation within 0 to 3, so values set through the
                // property never reach this case; it would return (0,0).
                default:
                    break;
            }

            return (rowIndex, columnIndex);
        }

        /// <summary>
        /// Maps true to a uniform thickness of 1 and false to 0. ConvertBack returns
        /// Binding.DoNothing, so changes on the target are never written back.
        /// </summary>
        internal sealed class HintConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if ((bool)value)
                {
                    return new Thickness(1, 1, 1, 1);
                }
                else
                {
                    return new Thickness(0, 0, 0, 0);
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }
        }
    }
}
