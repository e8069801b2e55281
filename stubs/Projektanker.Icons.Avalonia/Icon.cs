// Stand-in for Projektanker.Icons.Avalonia's Icon: holds the icon name (Value, e.g. "fa-solid fa-check")
// and takes its size from FontSize; with no icon font here it draws a blank placeholder of that size.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Metadata;

[assembly: XmlnsDefinition("https://github.com/projektanker/icons.avalonia", "Projektanker.Icons.Avalonia")]

namespace Projektanker.Icons.Avalonia;

public class Icon : TextBlock
{
    public static readonly StyledProperty<string> ValueProperty =
        AvaloniaProperty.Register<Icon, string>(nameof(Value), "");

    public string Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

    protected override Size MeasureOverride(Size availableSize) => new(FontSize, FontSize);
}

/// <summary>
/// i:Attached.Icon: gives a content control (a button) an Icon as its content.
/// </summary>
public class Attached : AvaloniaObject
{
    public static readonly AttachedProperty<string> IconProperty =
        AvaloniaProperty.RegisterAttached<Attached, ContentControl, string>("Icon", "");

    static Attached()
    {
        IconProperty.Changed.AddClassHandler<ContentControl>((control, e) =>
            control.Content = new Icon { Value = e.NewValue as string ?? "", FontSize = control.FontSize });
    }

    public static string GetIcon(ContentControl control) => control.GetValue(IconProperty);
    public static void SetIcon(ContentControl control, string value) => control.SetValue(IconProperty, value);
}
