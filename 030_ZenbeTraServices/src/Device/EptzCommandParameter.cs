/*
 * Holds the values for one electronic PTZ command: its command type, initial and current X/Y
 * positions, current and last deltas, and the current width and height.
 */
namespace ZenbeTra.Services.Device;

public class EptzCommandParameter
{
    public PtzCommand Type { get; set; }

    public double InitialX { get; set; }
    public double InitialY { get; set; }

    public double CurrentX { get; set; }
    public double CurrentY { get; set; }

    public double DeltaX { get; set; }
    public double DeltaY { get; set; }

    public double LastDeltaX { get; set; }
    public double LastDeltaY { get; set; }

    public double CurrentWidth { get; set; }
    public double CurrentHeight { get; set; }
}
