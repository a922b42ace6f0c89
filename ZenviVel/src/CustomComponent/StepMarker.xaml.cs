/*
 * Rebuilds a set of step markers in the Base panel whenever TotalStep or CurrentStep changes. Each
 * step gets a numbered label above a marker shape, with the current step styled differently and a
 * splitter shape between neighbours. Coercion keeps TotalStep at least 1 and CurrentStep within
 * 0..TotalStep-1, and a new total re-coerces the current step before redrawing.
 */
using System.Windows;
using System.Windows.Controls;
using ZenviVel.Language;
using ShapePath = System.Windows.Shapes.Path;

namespace ZenviVel.CustomComponent;

public partial class StepMarker : UserControl
{
    public static readonly DependencyProperty TotalStepProperty =
        DependencyProperty.Register("TotalStep", typeof(int), typeof(StepMarker), new PropertyMetadata(3,
            OnTotalStepPropertyChanged, OnCoerceTotalStepValue));

    public static readonly DependencyProperty CurrentStepProperty =
        DependencyProperty.Register("CurrentStep", typeof(int), typeof(StepMarker), new PropertyMetadata(0,
            OnCurrentStepPropertyChanged, OnCoerceCurrentStepValue));

    public StepMarker()
    {
        InitializeComponent();

        // Base exists only after InitializeComponent, so the first render must follow it; it draws
        // the defaults, 3 steps with step 0 current.
        render();
    }

    public int TotalStep
    {
        get => (int)GetValue(TotalStepProperty);
        set => SetValue(TotalStepProperty, value);
    }

    public int CurrentStep
    {
        get => (int)GetValue(CurrentStepProperty);
        set => SetValue(CurrentStepProperty, value);
    }

    /// <summary>
    /// Clamps to 0..TotalStep-1; with TotalStep 3, 5 becomes 2 and -1 becomes 0.
    /// </summary>
    private static object OnCoerceCurrentStepValue(DependencyObject source, object baseValue)
    {
        var newCurrentStep = (int)baseValue;
        var stepMarker = source as StepMarker;
        if (stepMarker != null)
        {
            if (newCurrentStep < 0) newCurrentStep = 0;

            if (newCurrentStep >= stepMarker.TotalStep)
                newCurrentStep = stepMarker.TotalStep - 1;
        }

        return newCurrentStep;
    }

    private static void OnCurrentStepPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
        var stepMarker = source as StepMarker;
        if (stepMarker != null) stepMarker.render();
    }

    /// <summary>
    /// A source that isn't a StepMarker falls back to the default of 3; anything below 1 becomes 1,
    /// so CurrentStep's upper bound is never negative.
    /// </summary>
    private static object OnCoerceTotalStepValue(DependencyObject sourcec, object baseValue)
    {
        var newTotalStep = (int)baseValue;
        var stepMarker = sourcec as StepMarker;
        if (stepMarker == null) // if source is null, do not care
            return 3;

        if (newTotalStep < 1) // must >=1
            return 1;

        // CurrentStep is re-coerced once the new total is committed (OnTotalStepPropertyChanged),
        // which keeps its bound value instead of replacing the binding with a local one.
        return newTotalStep;
    }

    private static void OnTotalStepPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
        var stepMarker = source as StepMarker;
        if (stepMarker != null)
        {
            // Re-runs OnCoerceCurrentStepValue against the new total, e.g. dropping from 5 to 2
            // steps moves step 4 to 1, before render reads it.
            stepMarker.CoerceValue(CurrentStepProperty);
            stepMarker.render();
        }
    }

    /// <summary>
    /// Clears and recreates every child, so with TotalStep 3 Base ends up holding 5 elements: three
    /// label-and-marker stacks and two splitters. Label text comes from
    /// Resource.string_step_template with the 1-based step number; FindResource throws if a named
    /// style can't be found.
    /// </summary>
    private void render()
    {
        Base.Children.Clear();
        for (var i = 0; i < TotalStep; i++)
        {
            var subBase = new StackPanel();
            subBase.Orientation = Orientation.Vertical;

            var lbl = new TextBlock();
            lbl.Text = string.Format(Resource.string_step_template, i + 1);
            lbl.Style = FindResource("ProArtStepTextBlock") as Style;

            var step = new ShapePath();
            if (CurrentStep == i)
                step.Style = FindResource("CurrentStepMaker") as Style;
            else
                step.Style = FindResource("StepMaker") as Style;

            subBase.Children.Add(lbl);
            subBase.Children.Add(step);

            Base.Children.Add(subBase);

            // No splitter follows the last step.
            if (i != TotalStep - 1)
            {
                var sap = new ShapePath();
                sap.Style = FindResource("StepSplitter") as Style;

                Base.Children.Add(sap);
            }
        }
    }
}
