using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace ZenbeTra.Controls.Drawing;

/// <summary>
/// A tile's drag source: a left press moved a few pixels starts a drag-and-drop (a move) of
/// <see cref="Data"/> under <see cref="DataFormat"/>, while <see cref="DragEnabled"/>. A plain
/// press, tap or double tap goes on as usual.
/// </summary>
public class DragPanel : Panel
{
    public const string DataFormat = "ZenbeTra.Controls.Drawing.DragPanel.Data";
    private const double DragThreshold = 4;

    public static readonly StyledProperty<bool> DragEnabledProperty =
        AvaloniaProperty.Register<DragPanel, bool>(nameof(DragEnabled), true);

    public bool DragEnabled
    {
        get => GetValue(DragEnabledProperty);
        set => SetValue(DragEnabledProperty, value);
    }

    public object Data { get; set; }

    private PointerPressedEventArgs _press;
    private Point _start;

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        _press = e.GetCurrentPoint(this).Properties.IsLeftButtonPressed ? e : null;
        _start = e.GetPosition(this);
    }

    protected override async void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        var delta = e.GetPosition(this) - _start;
        if (_press == null || !DragEnabled || Data == null || (Math.Abs(delta.X) < DragThreshold && Math.Abs(delta.Y) < DragThreshold))
            return;

        var press = _press;
        _press = null;
        var data = new DataObject();
        data.Set(DataFormat, Data);
        await DragDrop.DoDragDrop(press, data, DragDropEffects.Move);
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        _press = null;
    }
}
