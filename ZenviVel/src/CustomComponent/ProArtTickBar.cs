/*
 * Draws a custom tick row for a slider: for each tick a text label, a square marker and a small
 * dot, coloured by whether the tick lies at or below the current Value. In the normal mode ticks
 * come from Minimum, Maximum and TickFrequency. When EnableForceTick is set, labels come from
 * ForceTicks and Value is read as a 1-based index into that list, matching how ProArtSlider maps
 * its thumb. Reached ticks blend from a fixed start colour toward a lighter shade as they near the
 * thumb's pixel position. Among this class's own properties only Value and IsEnabled request a
 * redraw; the others take effect at the next render.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ZenviVel.CustomComponent;

public class ProArtTickBar : TickBar
{
    /// <summary>
    /// Integer shown, with Decimal places, as the first label in the normal mode when
    /// EnableFakeStart is on and ShowStartText is off.
    /// </summary>
    public static readonly DependencyProperty FakeStartProperty =
        DependencyProperty.Register("FakeStart", typeof(int), typeof(ProArtTickBar), new PropertyMetadata(0));

    public static readonly DependencyProperty EnableFakeStartProperty =
        DependencyProperty.Register("EnableFakeStart", typeof(bool), typeof(ProArtTickBar), new PropertyMetadata(false));

    /// <summary>
    /// Thumb position in slider units, or the 1-based tick index in force mode; a change calls
    /// InvalidateVisual through OnValuePropertyChanged.
    /// </summary>
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value", typeof(double), typeof(ProArtTickBar),
            new PropertyMetadata(0.0, OnValuePropertyChanged));

    /// <summary>
    /// Number of decimals in the F format used for numeric labels; registered without metadata, so
    /// it starts at 0. E.g. Decimal 2 formats 3 as "3.00".
    /// </summary>
    public static readonly DependencyProperty DecimalProperty =
        DependencyProperty.Register("Decimal", typeof(uint), typeof(ProArtTickBar));

    public static readonly DependencyProperty ShowEndTextProperty =
        DependencyProperty.Register("ShowEndText", typeof(bool), typeof(ProArtTickBar),
            new PropertyMetadata(false));

    public static readonly DependencyProperty EndTextProperty =
        DependencyProperty.Register("EndText", typeof(string), typeof(ProArtTickBar),
            new PropertyMetadata(""));

    public static readonly DependencyProperty ShowStartTextProperty =
        DependencyProperty.Register("ShowStartText", typeof(bool), typeof(ProArtTickBar),
            new PropertyMetadata(false));

    public static readonly DependencyProperty StartTextProperty =
        DependencyProperty.Register("StartText", typeof(string), typeof(ProArtTickBar),
            new PropertyMetadata(""));

    public static readonly DependencyProperty EnableForceTickProperty =
        DependencyProperty.Register("EnableForceTick", typeof(bool), typeof(ProArtTickBar),
            new PropertyMetadata(false));

    public static readonly DependencyProperty ForceTicksProperty =
        DependencyProperty.Register("ForceTicks", typeof(DoubleCollection), typeof(ProArtTickBar),
            new PropertyMetadata(new DoubleCollection()));

    /// <summary>
    /// A property of this class's own; it only selects the enabled or disabled colours and triggers
    /// a redraw through OnIsEnabledPropertyChanged.
    /// </summary>
    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.Register("IsEnabled", typeof(bool), typeof(ProArtTickBar),
            new PropertyMetadata(true, OnIsEnabledPropertyChanged));

    /// <summary>
    /// These pens and brushes are static, so every tick bar instance shares them.
    /// </summary>
    private static Pen mPen = new();                                                                  //ticks color
    private static Brush mBrush = new SolidColorBrush(Color.FromRgb(110, 112, 115));                  //ticks color
    private static Brush mDisableBrush = new SolidColorBrush(Color.FromRgb(200, 200, 200));           //disable ticks color
    private static Brush mDisableTickBrush = new SolidColorBrush(Color.FromArgb(255, 167, 168, 172)); //disable text color
    private byte startBlue = 146;

    private byte startGreen = 185;

    //start point color (223, 185, 146)
    private byte startRed = 223;
    /// <summary>
    /// Amounts added to the start colour, scaled by how far a tick lies toward the thumb; at factor
    /// 1 the colour is (248, 232, 201).
    /// </summary>
    private byte blueGradient = 55;
    private byte greenGradient = 47;
    private byte redGradient = 25;

    public int FakeStart
    {
        get { return (int)GetValue(FakeStartProperty); }
        set { SetValue(FakeStartProperty, value); }
    }

    public bool EnableFakeStart
    {
        get { return (bool)GetValue(EnableFakeStartProperty); }
        set { SetValue(EnableFakeStartProperty, value); }
    }

    public double Value
    {
        get { return (double)GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }

    public uint Decimal
    {
        get { return (uint)GetValue(DecimalProperty); }
        set { SetValue(DecimalProperty, value); }
    }

    public bool ShowEndText
    {
        get { return (bool)GetValue(ShowEndTextProperty); }
        set { SetValue(ShowEndTextProperty, value); }
    }

    public string EndText
    {
        get { return (string)GetValue(EndTextProperty); }
        set { SetValue(EndTextProperty, value); }
    }

    public bool ShowStartText
    {
        get { return (bool)GetValue(ShowStartTextProperty); }
        set { SetValue(ShowStartTextProperty, value); }
    }

    public string StartText
    {
        get { return (string)GetValue(StartTextProperty); }
        set { SetValue(StartTextProperty, value); }
    }

    public bool IsEnabled
    {
        get { return (bool)GetValue(IsEnabledProperty); }
        set { SetValue(IsEnabledProperty, value); }
    }

    public bool EnableForceTick
    {
        get { return (bool)GetValue(EnableForceTickProperty); }
        set
        {
            SetValue(EnableForceTickProperty, value);
        }
    }

    public DoubleCollection ForceTicks
    {
        get => (DoubleCollection)GetValue(ForceTicksProperty);
        set
        {
            SetValue(ForceTicksProperty, value);
        }
    }

    protected override void OnRender(DrawingContext dc)
    {
        // The span is rounded to 5 decimals so floating error in Maximum - Minimum doesn't shift
        // the tick count; e.g. range 0..10 with TickFrequency 2 gives tickCount 5, so six ticks (i
        // = 0..5) are drawn.
        var digit = Math.Round(Maximum - Minimum, 5, MidpointRounding.AwayFromZero);
        var tickCount = (int)Math.Round(digit / TickFrequency, 0);
        var halfSpace = ReservedSpace * 0.5;

        double draw;
        FormattedText s = null;

        double width = 0;

        // Thumb's x offset in pixels, used as the far end of the colour gradient; e.g. width 500,
        // range 0..10 and Value 4 give p = 200.
        var p = ActualWidth * (Value - Minimum) / (Maximum - Minimum);

        if (!EnableForceTick)
        {
            for (var i = 0; i <= tickCount; i++)
            {
                var curValue = Minimum + i * TickFrequency;

                // Label choice per tick: the first shows FakeStart when enabled, unless
                // ShowStartText puts StartText there instead; the last shows EndText when
                // ShowEndText is set; all others show curValue with Decimal places.
                if (i == 0 && EnableFakeStart && !ShowStartText)
                {
                    // Enabled labels are drawn white and disabled ones in mDisableTickBrush; this
                    // pattern repeats for every label kind below.
                    if (IsEnabled)
                        s = new FormattedText(
                            FakeStart.ToString($"F{Decimal}"),
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            Brushes.White,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                    else
                        s = new FormattedText(
                            FakeStart.ToString($"F{Decimal}"),
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            mDisableTickBrush,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                }
                else if (i == 0 && ShowStartText)
                {
                    if (IsEnabled)
                        s = new FormattedText(
                            StartText,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            Brushes.White,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                    else
                        s = new FormattedText(
                            StartText,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            mDisableTickBrush,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                }
                else if (i == tickCount && ShowEndText)
                {
                    if (IsEnabled)
                        s = new FormattedText(
                            EndText,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            Brushes.White,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                    else
                        s = new FormattedText(
                            EndText,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            mDisableTickBrush,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                }
                else
                {
                    if (IsEnabled)
                        s = new FormattedText(
                            curValue.ToString($"F{Decimal}"),
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            Brushes.White,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                    else
                        s = new FormattedText(
                            curValue.ToString($"F{Decimal}"),
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            mDisableTickBrush,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                }

                // Ticks are spaced evenly by ActualWidth / tickCount starting at x 0, so the last
                // tick lands at ActualWidth; e.g. 500 px and 5 intervals give x = 0, 100, ...,
                // 500.
                if (i == 0) width = 0;
                else width += ActualWidth / tickCount;

                // Each label is centred under its tick by shifting it left by half its measured
                // width; text sits at y 80, the square spans y 36 to 48 and the dot is centred at
                // y 69.
                draw = width - s.Width / 2;
                dc.DrawText(s, new Point(draw, 80));

                // Ticks above Value are drawn in plain grey mBrush; ticks at or below it count as
                // reached.
                if (curValue > Value)
                {
                    dc.DrawRectangle(mBrush, mPen, new Rect(width - 6, 36, 12, 12));
                    dc.DrawEllipse(mBrush, mPen, new Point(width, 69), 4, 4);
                }
                else
                {
                    if (IsEnabled)
                    {
                        Brush brush;

                        // The first reached tick uses the flat start colour; later ones get a
                        // horizontal gradient sampled at the square's left and right edges, e.g.
                        // with p 200 a tick at x 100 runs from factor 0.47 at x 94 to 0.53 at x
                        // 106.
                        if (i == 0)
                        {
                            brush = new SolidColorBrush(Color.FromRgb(startRed, startGreen, startBlue));
                        }
                        else
                        {
                            brush = new LinearGradientBrush(
                                getGradientColor(p, width - 6d),
                                getGradientColor(p, width + 6d),
                                0);
                        }

                        dc.DrawRectangle(brush, mPen, new Rect(width - 6, 36, 12, 12));
                        dc.DrawEllipse(brush, mPen, new Point(width, 69), 4, 4);
                    }
                    else
                    {
                        // Disabled reached ticks draw a light grey square and a dot in the
                        // disabled text colour.
                        dc.DrawRectangle(mDisableBrush, mPen, new Rect(width - 6, 36, 12, 12));
                        dc.DrawEllipse(mDisableTickBrush, mPen, new Point(width, 69), 4, 4);
                    }
                }
            }
        }
        else
        {
            // Force mode draws one tick per ForceTicks entry, so tickCount becomes the number of
            // intervals; an empty list gives -1 and the loop draws nothing, while a single entry
            // is drawn at x 0 without reaching the division.
            tickCount = ForceTicks.Count - 1;

            for (var i = 0; i <= tickCount; i++)
            {
                var curValue = ForceTicks[i];

                // FakeStart plays no part in this mode; labels are the ForceTicks values
                // themselves unless start or end text replaces them.
                if (i == 0 && ShowStartText)
                {
                    if (IsEnabled)
                        s = new FormattedText(
                            StartText,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            Brushes.White,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                    else
                        s = new FormattedText(
                            StartText,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            mDisableTickBrush,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                }
                else if (i == tickCount && ShowEndText)
                {
                    if (IsEnabled)
                        s = new FormattedText(
                            EndText,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            Brushes.White,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                    else
                        s = new FormattedText(
                            EndText,
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            mDisableTickBrush,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                }
                else
                {
                    if (IsEnabled)
                        s = new FormattedText(
                            curValue.ToString($"F{Decimal}"),
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            Brushes.White,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                    else
                        s = new FormattedText(
                            curValue.ToString($"F{Decimal}"),
                            System.Globalization.CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            new Typeface("Arial"),
                            16,
                            mDisableTickBrush,
                            VisualTreeHelper.GetDpi(this).PixelsPerDip);
                }

                if (i == 0) width = 0;
                else width += ActualWidth / tickCount;

                draw = width - s.Width / 2;
                dc.DrawText(s, new Point(draw, 80));

                // Value is the slider's 1-based index here, so with Value 3 the ticks i = 0, 1, 2
                // are coloured and later ones grey.
                if (i > Value - 1)
                {
                    dc.DrawRectangle(mBrush, mPen, new Rect(width - 6, 36, 12, 12));
                    dc.DrawEllipse(mBrush, mPen, new Point(width, 69), 4, 4);
                }
                else
                {
                    if (IsEnabled)
                    {
                        Brush brush;

                        if (i == 0)
                        {
                            brush = new SolidColorBrush(Color.FromRgb(startRed, startGreen, startBlue));
                        }
                        else
                        {
                            brush = new LinearGradientBrush(
                                getGradientColor(p, width - 6d),
                                getGradientColor(p, width + 6d),
                                0);
                        }

                        dc.DrawRectangle(brush, mPen, new Rect(width - 6, 36, 12, 12));
                        dc.DrawEllipse(brush, mPen, new Point(width, 69), 4, 4);
                    }
                    else
                    {
                        dc.DrawRectangle(mDisableBrush, mPen, new Rect(width - 6, 36, 12, 12));
                        dc.DrawEllipse(mDisableTickBrush, mPen, new Point(width, 69), 4, 4);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Static callback that forwards to the instance so that a new Value repaints the bar.
    /// </summary>
    private static void OnValuePropertyChanged(
        DependencyObject source,
        DependencyPropertyChangedEventArgs e)
    {
        var rectanglePosition = (ProArtTickBar)source;
        rectanglePosition.OnValueChanged(e);
    }

    private void OnValueChanged(DependencyPropertyChangedEventArgs e)
    {
        InvalidateVisual();
    }

    /// <summary>
    /// IsEnabled reuses the same repaint path, since only colours differ between the two states.
    /// </summary>
    private static void OnIsEnabledPropertyChanged(DependencyObject source,
        DependencyPropertyChangedEventArgs e)
    {
        var tickBar = (ProArtTickBar)source;
        tickBar.OnValueChanged(e);
    }

    /// <summary>
    /// The parameter named width receives p, the thumb offset; factor = x / p with x clamped at 0,
    /// so a tick at the thumb reaches the full gradient. E.g. p 200 and x 100 give factor 0.5 and
    /// colour (235, 208, 173), with the fractional parts dropped by the byte cast.
    /// </summary>
    private Color getGradientColor(double width, double x)
    {
        var maxLen = width;
        var len = Math.Max(x, 0);

        var factor = len / maxLen;

        var addR = redGradient * factor;
        var addG = greenGradient * factor;
        var addB = blueGradient * factor;

        return Color.FromRgb((byte)(startRed + addR), (byte)(startGreen + addG), (byte)(startBlue + addB));
    }

    /// <summary>
    /// Same blend, but the factor comes from slider values: (value - Minimum) / (Value - Minimum),
    /// e.g. Minimum 0, Value 4 and value 2 give 0.5.
    /// </summary>
    private Color getGradientColorFromValue(double value)
    {
        var len = value - Minimum;
        var maxLen = Value - Minimum;

        var factor = len / maxLen;

        var addR = redGradient * factor;
        var addG = greenGradient * factor;
        var addB = blueGradient * factor;

        return Color.FromRgb((byte)(startRed + addR), (byte)(startGreen + addG), (byte)(startBlue + addB));
    }
}
