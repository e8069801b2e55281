// Stand-in for AvaloniaProgressRing's ProgressRing: an indeterminate ring drawn while IsActive,
// its arc turning a step at each frame.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;

namespace AvaloniaProgressRing;

public class ProgressRing : Control
{
    public static readonly StyledProperty<bool> IsActiveProperty =
        AvaloniaProperty.Register<ProgressRing, bool>(nameof(IsActive), true);

    public static readonly StyledProperty<IBrush?> ForegroundProperty =
        AvaloniaProperty.Register<ProgressRing, IBrush?>(nameof(Foreground), Brushes.SteelBlue);

    private readonly DispatcherTimer _timer;
    private double _angle;

    static ProgressRing()
    {
        AffectsRender<ProgressRing>(IsActiveProperty, ForegroundProperty);
    }

    public ProgressRing()
    {
        _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(50), DispatcherPriority.Render, (_, _) =>
        {
            _angle = (_angle + 18) % 360;
            InvalidateVisual();
        });
    }

    public bool IsActive { get => GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }
    public IBrush? Foreground { get => GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }

    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnAttachedToVisualTree(e);
        if (IsActive) _timer.Start();
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        _timer.Stop();
        base.OnDetachedFromVisualTree(e);
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == IsActiveProperty)
        {
            if (IsActive && VisualRoot != null) _timer.Start(); else _timer.Stop();
        }
    }

    public override void Render(DrawingContext context)
    {
        if (!IsActive) return;
        double size = Math.Min(Bounds.Width, Bounds.Height);
        if (size <= 2) return;
        double radius = size / 2 - 1;
        var center = new Point(Bounds.Width / 2, Bounds.Height / 2);
        var pen = new Pen(Foreground, Math.Max(1.5, size / 8), lineCap: PenLineCap.Round);
        double start = _angle * Math.PI / 180, end = start + Math.PI * 1.5;
        var geometry = new StreamGeometry();
        using (var g = geometry.Open())
        {
            g.BeginFigure(center + new Vector(Math.Cos(start), Math.Sin(start)) * radius, false);
            g.ArcTo(center + new Vector(Math.Cos(end), Math.Sin(end)) * radius, new Size(radius, radius), 0, true, SweepDirection.Clockwise);
            g.EndFigure(false);
        }
        context.DrawGeometry(null, pen, geometry);
    }
}
