/*
 * Scrolls a ScrollViewer horizontally from two bound inputs. Each change of Vector shifts the
 * offset against the drag by 99% of its X and leaves vertical offset as it is. Each change of
 * CurrentTrackPosition sets the offset so that position sits 175 units from the left edge, and
 * also sets vertical offset to zero.
 */
using Avalonia;
using Avalonia.Controls;

namespace ZenbeTra.Controls.MediaPlayer;

public class MediaPlayerScrollViewerControl : ScrollViewer
{
    public static readonly StyledProperty<Vector?> VectorProperty =
        AvaloniaProperty.Register<MediaPlayerScrollViewerControl, Vector?>(name: nameof(Vector));
    public static readonly StyledProperty<double> CurrentTrackPositionProperty =
        AvaloniaProperty.Register<MediaPlayerScrollViewerControl, double>(name: nameof(CurrentTrackPosition));
    
    protected override Type StyleKeyOverride => typeof(ScrollViewer);

    public Vector? Vector
    {
        get => GetValue(VectorProperty);
        set => SetValue(VectorProperty, value);
    }

    public double CurrentTrackPosition
    {
        get => GetValue(CurrentTrackPositionProperty);
        set => SetValue(CurrentTrackPositionProperty, value);
    }
    
    /// <summary>
    /// Damping factor: a Vector X of 20 moves Offset by -19.8, so the content follows the pointer
    /// slightly slower than the pointer moves.
    /// </summary>
    private const double speed = 0.99;
    
    static MediaPlayerScrollViewerControl()
    {
        VectorProperty.Changed.AddClassHandler<MediaPlayerScrollViewerControl>((x, e) => x.OnVectorChanged(e));
        CurrentTrackPositionProperty.Changed.AddClassHandler<MediaPlayerScrollViewerControl>((x, e) => x.OnCurrentTrackPositionChanged(e));
    }
    
    private void OnCurrentTrackPositionChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // With CurrentTrackPosition at 1000 the offset becomes (825, 0), which also resets any
        // vertical scroll.
        var initialOffset = 175;
        Offset = new Vector(CurrentTrackPosition-initialOffset, 0);
    }
    
    private void OnVectorChanged(AvaloniaPropertyChangedEventArgs e)
    {
        // A null Vector is ignored, and a zero X leaves Offset unchanged.
        if (!Vector.HasValue) return;
        
        Offset += new Vector(-Vector.Value.X * speed, 0);
    }
}
