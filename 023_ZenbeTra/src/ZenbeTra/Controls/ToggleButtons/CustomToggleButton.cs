using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Rendering;

namespace ZenbeTra.Controls.ToggleButtons;

public class CustomToggleButton : ToggleButton
{
    private bool _isEnabled;

    public static readonly StyledProperty<int> DelayProperty =
        AvaloniaProperty.Register<CustomToggleButton, int>(nameof(Delay));

    public int Delay
    {
        get => GetValue(DelayProperty);
        set => SetValue(DelayProperty, value);
    }

    protected override Type StyleKeyOverride => typeof(ToggleButton);

    /// <summary>
    /// While Delay is non-zero, the button disables itself for Delay ms after each release to block
    /// repeat clicks. Its previous IsEnabled value is restored afterwards.
    /// </summary>
    protected override async void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);

        // A Delay of zero keeps the plain toggle behaviour.
        if (Delay == 0) return;

            _isEnabled = IsEnabled;
            e.Handled = false;
            IsEnabled = false;
            await System.Threading.Tasks.Task.Delay(Delay);
            e.Handled = true;
            IsEnabled = _isEnabled;
    }
}
