/*
 * Extends the standard slider with a mode where the thumb steps through an arbitrary list of
 * values (ForceTicks) instead of a numeric range. In that mode Value holds a 1-based index into
 * the list, while RealValue carries the list entry itself. initTicks resets Minimum, Maximum and
 * Ticks to 1..Count, and updateValue snaps RealValue down to the nearest entry and moves the thumb
 * there. Moving the thumb copies the entry back into RealValue through the ValueChanged handler.
 * The text, decimal and fake-start properties are only stored here; nothing in this class reads
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZenviVel.CustomComponent;

public class ProArtSlider : Slider
{
    public static readonly DependencyProperty FakeStartProperty =
        DependencyProperty.Register("FakeStart", typeof(int), typeof(ProArtSlider));

    public static readonly DependencyProperty EnableFakeStartProperty =
        DependencyProperty.Register("EnableFakeStart", typeof(bool), typeof(ProArtSlider));

    public static readonly DependencyProperty ShowTickFrequencyProperty =
        DependencyProperty.Register("ShowTickFrequency", typeof(double), typeof(ProArtSlider));

    public static readonly DependencyProperty DecimalProperty =
        DependencyProperty.Register("Decimal", typeof(uint), typeof(ProArtSlider));

    public static readonly DependencyProperty ShowEndTextProperty =
        DependencyProperty.Register("ShowEndText", typeof(bool), typeof(ProArtSlider),
            new PropertyMetadata(false));

    public static readonly DependencyProperty EndTextProperty =
        DependencyProperty.Register("EndText", typeof(string), typeof(ProArtSlider));

    public static readonly DependencyProperty ShowStartTextProperty =
        DependencyProperty.Register("ShowStartText", typeof(bool), typeof(ProArtSlider),
            new PropertyMetadata(false));

    public static readonly DependencyProperty StartTextProperty =
        DependencyProperty.Register("StartText", typeof(string), typeof(ProArtSlider));

    public static readonly DependencyProperty EnableForceTickProperty =
        DependencyProperty.Register("EnableForceTick", typeof(bool), typeof(ProArtSlider),
            new PropertyMetadata(false, OnForceTickChanged));

    public static readonly DependencyProperty ForceTicksProperty =
        DependencyProperty.Register("ForceTicks", typeof(DoubleCollection), typeof(ProArtSlider),
            new PropertyMetadata(new DoubleCollection(), OnForceTickChanged));

    /// <summary>
    /// Runs when the flag or the list is set through a binding, style or XAML, which skip the CLR
    /// setters, so the range and snapped value are rebuilt either way; setting from code runs the
    /// same pair again after this callback.
    /// </summary>
    private static void OnForceTickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var slider = (ProArtSlider)d;
        slider.initTicks();
        slider.updateValue();
    }

    public static readonly DependencyProperty RealValueProperty =
        DependencyProperty.Register("RealValue", typeof(double), typeof(ProArtSlider));

    public ProArtSlider()
    {
        ValueChanged += ProArtSlider_ValueChanged;
    }

    /// <summary>
    /// Maps a thumb move back to a list entry, e.g. Value 2 selects ForceTicks[1]; writing
    /// RealValue re-enters updateValue, which for an ascending list finds the same index, so the
    /// chain stops there.
    /// </summary>
    private void ProArtSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (EnableForceTick) RealValue = ForceTicks[(int)Value - 1];
    }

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

    public double ShowTickFrequency
    {
        get { return (double)GetValue(ShowTickFrequencyProperty); }
        set { SetValue(ShowTickFrequencyProperty, value); }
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

    /// <summary>
    /// When force mode is off, RealValue simply mirrors Value and the stored value is ignored.
    /// </summary>
    public double RealValue
    {
        get
        {
            if (EnableForceTick)
                return (double)GetValue(RealValueProperty);
            return Value;
        }
        set
        {
            // Snapping happens only in this setter and in updateValue; RealValueProperty itself
            // has no change callback.
            SetValue(RealValueProperty, value);
            updateValue();
        }
    }

    public DoubleCollection ForceTicks
    {
        get => (DoubleCollection)GetValue(ForceTicksProperty);
        set
        {
            SetValue(ForceTicksProperty, value);
            initTicks();
            updateValue();
        }
    }

    public bool EnableForceTick
    {
        get { return (bool)GetValue(EnableForceTickProperty); }
        set
        {
            SetValue(EnableForceTickProperty, value);
            initTicks();
            updateValue();
        }
    }

    /// <summary>
    /// Turns the slider into an index selector: with 3 entries the range becomes 1..3 with step 1
    /// and Ticks holds 1, 2, 3. When the mode is off or the list is empty nothing is changed, so
    /// the previous range stays.
    /// </summary>
    private void initTicks()
    {
        if (EnableForceTick && ForceTicks.Count > 0)
        {
            Minimum = 1;
            Maximum = ForceTicks.Count;
            TickFrequency = 1;

            Ticks.Clear();
            for (var i = 1; i <= ForceTicks.Count; i++) Ticks.Add(i);
        }
    }

    /// <summary>
    /// Snaps RealValue down to the highest-index entry not above it, scanning from the end; e.g.
    /// ForceTicks {10, 20, 50} and RealValue 35 give Value 2 and RealValue 20. A RealValue below
    /// every entry matches nothing and leaves both as they were.
    /// </summary>
    private void updateValue()
    {
        if (EnableForceTick)
        {
            if (ForceTicks.Count > 0)
            {
                for (var i = ForceTicks.Count; i > 0; i--)
                    if (ForceTicks[i - 1] <= RealValue)
                    {
                        Value = i;
                        // Uses SetValue directly rather than the RealValue setter so this method
                        // isn't called again from here.
                        SetValue(RealValueProperty, ForceTicks[i - 1]);
                        break;
                    }
            }
            else
            {
                // An empty list switches force mode off through the setter, whose own initTicks
                // and updateValue calls then do nothing.
                EnableForceTick = false;
            }
        }
    }
}
