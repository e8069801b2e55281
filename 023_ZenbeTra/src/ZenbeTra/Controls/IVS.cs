namespace ZenbeTra.Controls;

/// <summary>The analytics layers a tile's menu toggles (OverlayItem.OnIVSChanged).</summary>
public enum IVS
{
    TripwiresIntrusion,
    AlarmEvents,
    MotionDetection
}
