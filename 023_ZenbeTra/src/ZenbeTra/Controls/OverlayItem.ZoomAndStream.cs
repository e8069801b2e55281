/*
 * Turns pointer input on the overlay into digital zoom requests and toggles the video stream type.
 * The wheel and release handlers take untyped argument arrays and turn pixel positions into
 * fractions of the control's bounds. They pass the result, with Index and SdkComponent, to the
 * parent's OnDigitalZoom. The stream toggle flips the stream type, reports it to analytics in the
 * background, then applies it through OnStreamTypeChange.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using ZenbeTra.Logging;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Message;

namespace ZenbeTra.Controls;

public partial class OverlayItem : TouchPanel, IMessageReceiver  
{
    private void PointerCanvasPointerWheelChanged(object obj)
    {
        // Expects a position and a wheel direction; any other shape is ignored. A point at
        // (200,150) in a 400x300 overlay gives X 0.5, Y 0.5.
        if (obj is object[] args && args.Length == 2 && args[0] is Point p && args[1] is bool up)
        {
            var position = new DigitalZoomEventParameters()
            {
                Type = (up) ? DigitalZoomEventType.WheelUp : DigitalZoomEventType.WheelDown,
                X = p.X / Bounds.Width,
                Y = p.Y / Bounds.Height
            };

            _parent.OnDigitalZoom(Index, position, SdkComponent);
        }
    }

    private void PointerCanvasPointerReleased(object obj)
    {
        if (obj is object[] args && args.Length == 3 && args[0] is Point p && args[1] is Point start && args[2] is int clickType)
        {
            // Only horizontal movement over one pixel with click type 0 counts as a selection, so
            // a purely vertical drag is ignored.
            if (Math.Abs(p.X - start.X) > 1 && clickType == 0)
            {
                // Min and Max make the rectangle independent of drag direction: start (300,100)
                // and end (100,200) in a 400x400 overlay give X 0.25, Y 0.25, DeltaX 0.5, DeltaY
                // 0.25.
                var startX = Math.Min(p.X, start.X);
                var startY = Math.Min(p.Y, start.Y);
                var width = Math.Max(p.X, start.X) - startX;
                var height = Math.Max(p.Y, start.Y) - startY;

                var position = new DigitalZoomEventParameters()
                {
                    Type = DigitalZoomEventType.AreaSelection,
                    DeltaX = width / Bounds.Width,
                    DeltaY = height / Bounds.Height,
                    X = startX / Bounds.Width,
                    Y = startY / Bounds.Height
                };

                _parent.OnDigitalZoom(Index, position, SdkComponent);
            }
        }
    }
    
    private void OnToggleButtonStreamPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        e.Handled = false;
        if (sender is not ToggleButton) return;

        var stream = _component.CurrentVisualization.StreamType == StreamType.SubStream
            ? StreamType.MainStream
            : StreamType.SubStream;

        _component.CurrentVisualization.StreamType = stream;
        // Not awaited, so the stream change goes ahead while analytics runs on the thread pool.
        TrackStreamChangeAnalytics(stream);
        OnStreamTypeChange(stream);
        
        e.Handled = true;
    }

    private Task TrackStreamChangeAnalytics(StreamType stream)
    {
        return Task.Run(() =>
        {
            try
            {
                // Serializes the lookup and send with other code locking _lock; exceptions are
                // logged rather than reaching the caller.
                lock (_lock)
                {
                    var user = _userService.GetCurrentUser();
                    var userGuid = _globalSettings.GetStringForUser(user.Id, "ElasticUserGuid");

                    _analyticsService.SendActionInfo(
                        ZenbeTra.Services.Analytics.Models.Views.Video,
                        stream == StreamType.SubStream
                            ? ZenbeTra.Services.Analytics.Models.Interaction.SubstreamButton
                            : ZenbeTra.Services.Analytics.Models.Interaction.MainstreamButton,
                        userGuid);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(TrackStreamChangeAnalytics));
            }
        });
    }
}
