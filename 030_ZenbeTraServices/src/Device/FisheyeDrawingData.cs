/*
 * Holds the fisheye drawing state for one port handle: the drawing properties, lists of warp
 * points keyed by an int, and an optional active region.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Dahua.PlaySDK;

namespace ZenbeTra.Services.Device;

public class FisheyeDrawingData
{
    private int _portHandle;
    private FisheyeDrawingProperties _drawingProperties;
    /// <summary>
    /// The concurrent dictionary guards only its own keys; each List inside it has no locking of
    /// its own.
    /// </summary>
    private ConcurrentDictionary<int, List<FISHEYE_POINT2D>> _warpPoints;
    /// <summary>
    /// Nullable, so no active region can be told apart from region 0.
    /// </summary>
    private int? _activeRegion;

    public int PortHandle { get => _portHandle; set => _portHandle = value; }
    public FisheyeDrawingProperties DrawingProperties { get => _drawingProperties; set => _drawingProperties = value; }
    public ConcurrentDictionary<int, List<FISHEYE_POINT2D>> WarpPoints { get => _warpPoints; set => _warpPoints = value; }
    public int? ActiveRegion { get => _activeRegion; set => _activeRegion = value; }
}
