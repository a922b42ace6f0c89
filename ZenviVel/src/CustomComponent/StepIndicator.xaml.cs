/*
 * Holds a step source collection and a current step index as bindable properties for its XAML part
 * to display; neither has a change callback or validation, so CurrentStep starts at 0 and accepts
 * any int.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace ZenviVel.CustomComponent;

public partial class StepIndicator : UserControl
{
    public static readonly DependencyProperty StepsSourceProperty =
        DependencyProperty.Register("StepsSource", typeof(IEnumerable), typeof(StepIndicator), new PropertyMetadata(null));

    public static readonly DependencyProperty CurrentStepProperty =
        DependencyProperty.Register("CurrentStep", typeof(int), typeof(StepIndicator), new PropertyMetadata(0));

    public StepIndicator()
    {
        InitializeComponent();
    }

    public IEnumerable StepsSource
    {
        get { return (IEnumerable)GetValue(StepsSourceProperty); }
        set { SetValue(StepsSourceProperty, value); }
    }

    public int CurrentStep
    {
        get { return (int)GetValue(CurrentStepProperty); }
        set { SetValue(CurrentStepProperty, value); }
    }
}
