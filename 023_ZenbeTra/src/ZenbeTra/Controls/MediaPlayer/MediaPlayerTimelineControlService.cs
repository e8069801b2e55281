/*
 * Keeps one shared zoom value in a static instance; both media-player controls write it with
 * SetZoom, and GetZoom returns it.
 */
namespace ZenbeTra.Controls.MediaPlayer;

internal class MediaPlayerTimelineControlService
{
    private double _zoom;

    public static MediaPlayerTimelineControlService Instance { get; } = new();

    internal void SetZoom(double zoom)
    {
        _zoom = zoom;
    }
    internal double GetZoom()
    {
        return _zoom;
    }
}
