namespace ZenbeTra.Models.Enums;

/// <summary>The side panel a live view last expanded (023's LiveVideoCustomGridControl).</summary>
public enum ExpanderType
{
    NoiseReduction,
    FishEye,
    DeviceTree,
    Favorite,
    ExpandLayout,
    PTZ
}

/// <summary>What a digital-zoom event of a grid tile did (023's GridOverlay and OverlayItem).</summary>
public enum DigitalZoomEventType
{
    Off,
    WheelUp,
    WheelDown,
    AreaSelection,
    Pan
}
