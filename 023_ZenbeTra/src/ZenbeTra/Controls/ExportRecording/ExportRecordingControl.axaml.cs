/*
 * Declares five Avalonia styled properties on a user control. Each CLR wrapper reads and writes a
 * static registration, so values live in the property system where styles and bindings can set
 * them. The file holds no logic and needs no call order.
 */
using Avalonia;
using Avalonia.Controls;

namespace ZenbeTra.Controls.ExportRecording;

public partial class ExportRecordingControl: UserControl
{
    // 拖动滑动条相关的属性
    public double SliderWidth
    {
        // Reads through the property system, so a value set by a style or binding is returned
        // here, not from a backing field.
        get => GetValue(SliderWidthProperty);
        set => SetValue(SliderWidthProperty, value);
    }
    /// <summary>
    /// Registered without a default, so the value starts at 0 until set.
    /// </summary>
    public static readonly StyledProperty<double> SliderWidthProperty =
        AvaloniaProperty.Register<ExportRecordingControl, double>(nameof(SliderWidth));

    public bool IsZoom
    {
        get => GetValue(IsZoomProperty);
        set => SetValue(IsZoomProperty, value);
    }
    /// <summary>
    /// No default is given, so it starts false.
    /// </summary>
    public static readonly StyledProperty<bool> IsZoomProperty =
        AvaloniaProperty.Register<ExportRecordingControl, bool>(nameof(IsZoom));

    public bool IsEnabledStartButton
    {
        get => GetValue(IsEnabledStartButtonProperty);
        set => SetValue(IsEnabledStartButtonProperty, value);
    }
    public static readonly StyledProperty<bool> IsEnabledStartButtonProperty =
        AvaloniaProperty.Register<ExportRecordingControl, bool>(nameof(IsEnabledStartButton));

    public bool IsEnabledEndButton
    {
        get => GetValue(IsEnabledEndButtonProperty);
        set => SetValue(IsEnabledEndButtonProperty, value);
    }
    public static readonly StyledProperty<bool> IsEnabledEndButtonProperty =
        AvaloniaProperty.Register<ExportRecordingControl, bool>(nameof(IsEnabledEndButton));

    public Control PressedControl
    {
        get => GetValue(PressedControlProperty);
        set => SetValue(PressedControlProperty, value);
    }
    /// <summary>
    /// Registered without a default, so it reads null until assigned.
    /// </summary>
    public static readonly StyledProperty<Control> PressedControlProperty =
        AvaloniaProperty.Register<ExportRecordingControl, Control>(nameof(PressedControl));

}
