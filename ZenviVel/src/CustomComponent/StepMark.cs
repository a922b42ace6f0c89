using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.CustomComponent;

public class StepMark : Control
{
    // Using a DependencyProperty as the backing store for StepState.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty StepStateProperty =
        DependencyProperty.Register("StepState", typeof(StepState), typeof(StepMark),
            new PropertyMetadata(StepState.Standby));

    // Using a DependencyProperty as the backing store for StepName.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty StepNameProperty =
        DependencyProperty.Register("StepName", typeof(string), typeof(StepMark), new PropertyMetadata(string.Empty));

    // Using a DependencyProperty as the backing store for StepNumber.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty StepNumberProperty =
        DependencyProperty.Register("StepNumber", typeof(int), typeof(StepMark), new PropertyMetadata(1));

    /// <summary>
    /// Makes the control take its template from the default theme style keyed by StepMark.
    /// </summary>
    static StepMark()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(StepMark), new FrameworkPropertyMetadata(typeof(StepMark)));
    }

    public StepState StepState
    {
        get { return (StepState)GetValue(StepStateProperty); }
        set { SetValue(StepStateProperty, value); }
    }

    public string StepName
    {
        get => (string)GetValue(StepNameProperty);
        set => SetValue(StepNameProperty, value);
    }

    public int StepNumber
    {
        get => (int)GetValue(StepNumberProperty);
        set => SetValue(StepNumberProperty, value);
    }
}
