/*
 * Adds an IsChecked property to a menu item and mirrors it into the :checked pseudo-class, so
 * styles can select checked items while the item keeps the standard MenuItem theme.
 */
using ZenbeTra.Models;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Mixins;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace ZenbeTra.Controls.MenuItems;

[PseudoClasses(":checked")]
public class CustomMenuItem : MenuItem
{
    public static readonly StyledProperty<bool> IsCheckedProperty =
        AvaloniaProperty.Register<CustomMenuItem, bool>(name: nameof(IsChecked));

    static CustomMenuItem()
    {
        IsCheckedProperty.Changed.AddClassHandler<CustomMenuItem>((x, e) => x.OnIsCheckedChanged(e));
    }

    private void OnIsCheckedChanged(AvaloniaPropertyChangedEventArgs avaloniaPropertyChangedEventArgs)
    {
        // Runs on every change, setting the pseudo-class when IsChecked is true and clearing it
        // when it is false.
        PseudoClasses.Set(":checked", IsChecked);
    }

    protected override Type StyleKeyOverride => typeof(MenuItem);

    public bool IsChecked
    {
        get => GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }
}
