/*
 * A Slider styled as a plain Slider that writes each new Value into the shared
 * MediaPlayerTimelineControlService zoom, the same store MediaPlayerTimelineControl writes when
 * its Zoom changes.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace ZenbeTra.Controls.MediaPlayer;

public class MediaPlayerZoomSliderControl : Slider
{
    protected override Type StyleKeyOverride => typeof(Slider);
    
    static MediaPlayerZoomSliderControl()
    {
        ValueProperty.Changed.AddClassHandler<MediaPlayerZoomSliderControl>((x, e)
            => x.OnValueChanged(e));
    }
    
    private void OnValueChanged(AvaloniaPropertyChangedEventArgs e)
    {
        MediaPlayerTimelineControlService.Instance.SetZoom(Value);
    }
}
