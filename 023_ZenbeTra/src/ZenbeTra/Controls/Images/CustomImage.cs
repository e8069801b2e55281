using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace ZenbeTra.Controls.Images;

/// <summary>
/// Image that exposes pointer hover as a styled property, so styles and bindings can react to it.
/// </summary>
public class CustomImage : Image
{
    /// <summary>
    /// Defines the <see cref="IsPointerEntered"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> IsPointerEnteredProperty =
    AvaloniaProperty.Register<CustomImage, bool>(nameof(IsPointerEntered));

    /// <summary>
    /// Gets or sets a value indicating whether the pointer is over the control.
    /// </summary>
    public bool IsPointerEntered
    {
        get { return GetValue(IsPointerEnteredProperty); }
        set { SetValue(IsPointerEnteredProperty, value); }
    }
    protected override void OnPointerEntered(PointerEventArgs e)
    {
        base.OnPointerEntered(e);
        // The base handlers run first so normal pointer processing is kept; the flag only mirrors
        // the enter and exit events.
        IsPointerEntered = true;
    }
    protected override void OnPointerExited(PointerEventArgs e)
    {
        base.OnPointerExited(e);
        IsPointerEntered = false;
    }
}
