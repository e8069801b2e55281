namespace ZenbeTra.Services.Device;

/// <summary>The direction of a drag on a fisheye/EPTZ picture (TouchPanel sets it on
/// EptzCommandParameter.Type).</summary>
public enum PtzCommand
{
    None,
    RotationUp,
    RorationDown,
    FocusNear,
    FocusOut,
    DiagonalUpRight,
    DiagonalDownRight,
    DiagonalUpLeft,
    DiagonalDownLeft
}
