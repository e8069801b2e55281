using ZenbeTra.Models;
using ZenbeTra.Services.Component;

namespace ZenbeTra.Controls;

// The IVideoGridItem members DeviceService calls that the tile did not hold yet.
public partial class VideoGridItem
{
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
