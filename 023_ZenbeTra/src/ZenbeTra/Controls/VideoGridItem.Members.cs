using Avalonia;
using ZenbeTra.Models;
using ZenbeTra.Services.Component;

namespace ZenbeTra.Controls;

// The IVideoGridItem members DeviceService calls that the tile did not hold yet.
public partial class VideoGridItem
{
    /// <summary>
    /// The PTZ pad is shown (set on the video grid, inherited by its tiles): a tile under PTZ
    /// control then turns a drag into PTZ moves instead of dragging the tile.
    /// </summary>
    public static readonly StyledProperty<bool> ShowPTZProperty =
        AvaloniaProperty.Register<VideoGridItem, bool>(nameof(ShowPTZ), inherits: true);

    public bool ShowPTZ
    {
        get => GetValue(ShowPTZProperty);
        set => SetValue(ShowPTZProperty, value);
    }

    /// <summary>Handle of the two-way talk opened from this tile.</summary>
    public nint BidirectionalHandle { get; set; }

    ComponentConnection IVideoGridItem.CurrentConnection
    {
        get => CurrentConnection;
        set => CurrentConnection = value ?? new ComponentConnection();
    }

    /// <summary>Draws the tile again (its status changed off the binding).</summary>
    public void Refresh()
    {
        InvalidateMeasure();
        InvalidateVisual();
    }

    /// <summary>Hides the header and the PTZ pad of the tile (its stream is gone).</summary>
    public void HideControls()
    {
        CurrentVisualization.HeaderTextVisible = false;
        CurrentVisualization.IsPTZActive = false;
    }
}
