using System;
namespace ZenbeTra.Models;

/// <summary>
/// Render statistics for one tile: frame size, bitrate and whether frames are being drawn.
/// </summary>
public class VisualizationData
{
    public int Width { get; set; }
    public int Height { get; set; }
    public long BaudRate { get; set; }
    public bool Rendering { get; set; }

    /// <summary>The login the stream runs on.</summary>
    public nint LoginID { get; set; }

    /// <summary>The time of the frame shown (playback).</summary>
    public DateTime? Time { get; set; }
}
