/*
 * Turns pointer input on a border into two bindable values: a horizontal drag delta in Vector and
 * a step-wise Zoom level. A press records the pointer position and captures the pointer. Each move
 * while that position is held publishes the X distance since the previous move. Release clears the
 * position and the capture, so moves without a prior press do nothing. The wheel raises or lowers
 * Zoom by one within ZoomMin and ZoomMax.
 */
using ZenbeTra.Models;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace ZenbeTra.Controls.MediaPlayer;

public class MediaPlayerBorderControl : Border
{
        public static readonly StyledProperty<double> ZoomMinProperty =
            AvaloniaProperty.Register<MediaPlayerBorderControl, double>(name:nameof(ZoomMin));

        public static readonly StyledProperty<double> ZoomMaxProperty =
            AvaloniaProperty.Register<MediaPlayerBorderControl, double>(name: nameof(ZoomMax),
                defaultValue: 10);

        public static readonly StyledProperty<double> ZoomProperty =
            AvaloniaProperty.Register<MediaPlayerBorderControl, double>(name: nameof(Zoom));

        public static readonly StyledProperty<Vector> VectorProperty =
            AvaloniaProperty.Register<MediaPlayerBorderControl, Vector>(name: nameof(Vector));
        /// <summary>
        /// Position of the last press or move. It is null between drags, which is what makes
        /// OnPointerMoved ignore plain hover movement.
        /// </summary>
        private Point? _lastDragPoint;
        
    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        if (_lastDragPoint is not null)
        {
            var position = e.GetPosition(this);
            // Only X counts, and only since the previous move: dragging from X 100 to 112
            // publishes Vector (12, 0), and a further move to 115 publishes (3, 0), not the total
            // since the press.
            var delta = position.X - _lastDragPoint.Value.X;
            _lastDragPoint = position;

            // A fresh Vector is assigned on each move; if two moves give the same delta, the value
            // is briefly reset to zero so listeners still see a change for each move.
            if (Vector.X == delta && delta != 0)
            {
                Vector = default;
            }
            Vector = new Vector(delta, 0);
        }
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        var position = e.GetPosition(this);
        _lastDragPoint = position;
        
        // Capture keeps move and release events coming to this border even after the pointer
        // leaves its bounds, so the release still clears the stored point.
        e.Pointer.Capture(this);
    }
    
    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        _lastDragPoint = null;
        
        e.Pointer.Capture(null);
    }
    
    /// <summary>
    /// Uses the Border theme, so the subclass needs no style of its own.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(Border);

    protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
    {
        base.OnPointerWheelChanged(e);

        // Any Y delta that is not positive takes the zoom-out branch. Bounds are checked before
        // stepping: with Zoom at 10 and the default ZoomMax of 10, a further scroll up returns
        // without change.
        if (e.Delta.Y > 0)
        {
            if (Zoom >= ZoomMax)
            {
                return;
            }
            Zoom++;
        }
        else
        {
            if (Zoom <= ZoomMin)
            {
                return;
            }
            Zoom--;

        }
    }

    public Vector Vector
    {
        get => GetValue(VectorProperty);
        set => SetValue(VectorProperty, value);
    }
    
    public double Zoom
    {
        get => GetValue(ZoomProperty);
        set => SetValue(ZoomProperty, value);
    }

    public double ZoomMin
    {
        get => GetValue(ZoomMinProperty);
        set => SetValue(ZoomMinProperty, value);
    }

    public double ZoomMax
    {
        get => GetValue(ZoomMaxProperty);
        set => SetValue(ZoomMaxProperty, value);
    }
}
