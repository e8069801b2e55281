/*
 * Avalonia templated control that holds fisheye settings (expanded, on/active flags,
 * visualization, position) and two commands as styled properties for the template and bindings to
 * use. When a template is applied, it looks up a button named PART_ExpanderButton and listens for
 * pointer presses on it, and each press flips IsExpanded. The handler is removed and re-attached
 * every time a template is applied, so only the current template's button toggles the state.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using ZenbeTra.Models.Enums;
using System.Windows.Input;

namespace ZenbeTra.Controls;
public class FishEyeControl : TemplatedControl
{
    public static readonly StyledProperty<ICommand> ChangeFisheyeVisualizationCommandProperty =
        AvaloniaProperty.Register<FishEyeControl, ICommand>(nameof(ChangeFisheyeVisualizationCommand), enableDataValidation: true);

    public static readonly StyledProperty<ICommand> ChangeFisheyePositionCommandProperty =
        AvaloniaProperty.Register<FishEyeControl, ICommand>(nameof(ChangeFisheyePositionCommand), enableDataValidation: true);

    public static readonly StyledProperty<bool?> IsExpandedProperty =
        AvaloniaProperty.Register<FishEyeControl, bool?>(nameof(IsExpanded), enableDataValidation: true);

    public static readonly StyledProperty<bool?> IsFisheyeProperty =
        AvaloniaProperty.Register<FishEyeControl, bool?>(nameof(IsFisheye), enableDataValidation: true);

    /// <summary>
    /// Unlike the other flag properties, this one is registered without data validation, so binding
    /// errors are not reported on it.
    /// </summary>
    public static readonly StyledProperty<bool?> IsFisheyeActiveProperty =
        AvaloniaProperty.Register<FishEyeControl, bool?>(nameof(IsFisheyeActive));

    public static readonly StyledProperty<FisheyeVisualization> FisheyeVisualizationProperty =
        AvaloniaProperty.Register<FishEyeControl, FisheyeVisualization>(nameof(FisheyeVisualization), enableDataValidation: true);

    public static readonly StyledProperty<FisheyePosition> FisheyePositionProperty =
        AvaloniaProperty.Register<FishEyeControl, FisheyePosition>(nameof(FisheyePosition), enableDataValidation: true);

    private IDisposable? _expanderButtonPressedDispose;
    private Button? _expanderButton;
    private const string PART_ExpanderButton = "PART_ExpanderButton";

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        // Removes the handler from an earlier template's button before looking up the new one; on
        // the first call the field is still null and nothing happens.
        _expanderButtonPressedDispose?.Dispose();

        // Find yields null when the template has no such part, and then IsExpanded changes only
        // through bindings.
        _expanderButton = e.NameScope.Find<Button>(PART_ExpanderButton);

        if(_expanderButton is not null)
        {
            // In the tunnel phase the handler runs as the event travels down to the button; the
            // returned token is what later removes it.
            _expanderButtonPressedDispose = _expanderButton.AddDisposableHandler(PointerPressedEvent, OnExpanderButtonPressed, RoutingStrategies.Tunnel);
        }

        base.OnApplyTemplate(e);
    }

    private void OnExpanderButtonPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
    {
        // A null value stays null, so an unset state is never toggled; true becomes false and
        // false becomes true.
        IsExpanded = IsExpanded == null ? null : !IsExpanded;
    }

    public ICommand ChangeFisheyeVisualizationCommand
    {
        get => GetValue(ChangeFisheyeVisualizationCommandProperty);
        set => SetValue(ChangeFisheyeVisualizationCommandProperty, value);
    }

    public ICommand ChangeFisheyePositionCommand
    {
        get => GetValue(ChangeFisheyePositionCommandProperty);
        set => SetValue(ChangeFisheyePositionCommandProperty, value);
    }

    public bool? IsExpanded
    {
        get => GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    public bool? IsFisheye
    {
        get => GetValue(IsFisheyeProperty);
        set => SetValue(IsFisheyeProperty, value);
    }

    public bool? IsFisheyeActive
    {
        get => GetValue(IsFisheyeActiveProperty);
        set => SetValue(IsFisheyeActiveProperty, value);
    }

    public FisheyeVisualization FisheyeVisualization
    {
        get => GetValue(FisheyeVisualizationProperty);
        set => SetValue(FisheyeVisualizationProperty, value);
    }

    public FisheyePosition FisheyePosition
    {
        get => GetValue(FisheyePositionProperty);
        set => SetValue(FisheyePositionProperty, value);
    }
}
