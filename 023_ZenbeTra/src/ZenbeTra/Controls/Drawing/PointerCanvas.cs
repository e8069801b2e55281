using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;

namespace ZenbeTra.Controls.Drawing;

/// <summary>
/// The digital-zoom surface of a tile. At zoom level 0 a drag draws the selection rectangle in
/// <see cref="ColorRect"/>; the commands get object arrays:
/// <see cref="PointerMovedCommand"/> {last point, point, Zoom, IsPressed},
/// <see cref="PointerReleasedCommand"/> {point, press point, button (0 left)} at the end of a
/// selection (zoom level 0; at a zoom level a drag pans),
/// <see cref="DoubleClickCommand"/> {press point, point, button},
/// <see cref="PointerWheelChangedCommand"/> {point, wheel up}.
/// </summary>
public class PointerCanvas : Control
{
    public static readonly StyledProperty<int> ZoomProperty =
        AvaloniaProperty.Register<PointerCanvas, int>(nameof(Zoom));

    public static readonly DirectProperty<PointerCanvas, bool> IsPressedProperty =
        AvaloniaProperty.RegisterDirect<PointerCanvas, bool>(nameof(IsPressed), o => o.IsPressed);

    public int Zoom
    {
        get => GetValue(ZoomProperty);
        set => SetValue(ZoomProperty, value);
    }

    private bool _isPressed;

    public bool IsPressed
    {
        get => _isPressed;
        private set => SetAndRaise(IsPressedProperty, ref _isPressed, value);
    }

    public IBrush ColorRect { get; set; }

    public ICommand PointerMovedCommand { get; set; }
    public ICommand PointerReleasedCommand { get; set; }
    public ICommand DoubleClickCommand { get; set; }
    public ICommand PointerWheelChangedCommand { get; set; }

    private Point _start;
    private Point _last;
    private Point _current;
    private int _button;

    public IBrush Background { get; set; } = Brushes.Transparent;

    public PointerCanvas()
    {
        // Disabled (no digital zoom), the canvas lying over the tile lets the pointer through:
        // hit, it would take the pointer from the tile while the tile holds it.
        Bind(IsHitTestVisibleProperty, this.GetObservable(IsEnabledProperty));
    }

    private static void Execute(ICommand command, object[] args)
    {
        if (command?.CanExecute(args) == true)
            command.Execute(args);
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        var point = e.GetCurrentPoint(this);
        _button = point.Properties.IsLeftButtonPressed ? 0 : 1;
        if (e.ClickCount == 2)
        {
            Execute(DoubleClickCommand, new object[] { _start, point.Position, _button });
            return;
        }

        _start = _last = _current = point.Position;
        IsPressed = true;
        e.Pointer.Capture(this);
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        _current = e.GetPosition(this);
        Execute(PointerMovedCommand, new object[] { _last, _current, Zoom, IsPressed });
        _last = _current;
        if (IsPressed)
            InvalidateVisual();
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        if (!IsPressed)
            return;

        IsPressed = false;
        e.Pointer.Capture(null);
        if (Zoom == 0)
            Execute(PointerReleasedCommand, new object[] { e.GetPosition(this), _start, _button });
        InvalidateVisual();
    }

    protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
    {
        base.OnPointerCaptureLost(e);
        IsPressed = false;
        InvalidateVisual();
    }

    protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
    {
        base.OnPointerWheelChanged(e);
        Execute(PointerWheelChangedCommand, new object[] { e.GetPosition(this), e.Delta.Y > 0 });
    }

    public override void Render(DrawingContext context)
    {
        context.FillRectangle(Background, new Rect(Bounds.Size));
        if (IsPressed && Zoom == 0 && ColorRect != null)
            context.DrawRectangle(null, new Pen(ColorRect), new Rect(_start, _current).Normalize());
    }
}
