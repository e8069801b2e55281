using ZenbeTra.Models.Enums;

namespace ZenbeTra.Models;

/// <summary>A tile's fisheye mount, view and whether the dewarping is on.</summary>
public record FisheyeSettings(FisheyePosition Position, FisheyeVisualization Visualization, bool IsActive);
