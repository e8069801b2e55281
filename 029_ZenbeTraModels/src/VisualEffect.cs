namespace ZenbeTra.Models;

/// <summary>The picture settings of a tile, each 0..100 (DeviceService maps them to the player's
/// colour range).</summary>
public class VisualEffect
{
    public int Brightness { get; set; } = 50;
    public int Contrast { get; set; } = 50;
    public int Hue { get; set; } = 50;
    public int Saturation { get; set; } = 50;
}
