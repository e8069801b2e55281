/*
 * Carries fisheye warp settings for one SDK port: the warp point lists keyed by an int, the
 * fisheye visualization mode and the drawing properties.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Dahua.PlaySDK;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Services.Device;

public class FisheyeWarpData
{
    private int _sdkPort;
    public int SdkPort
    {
        get => _sdkPort;
        set => _sdkPort = value;
    }
    /// <summary>
    /// Unlike the concurrent map in FisheyeDrawingData, this is a plain Dictionary with no thread
    /// safety of its own.
    /// </summary>
    private Dictionary<int, List<FISHEYE_POINT2D>> _warpPoints;
    public Dictionary<int, List<FISHEYE_POINT2D>> WarpPoints
    {
        get => _warpPoints;
        set => _warpPoints = value;
    }
    private FisheyeVisualization _visualization;
    public FisheyeVisualization Visualization
    {
        get => _visualization;
        set => _visualization = value;
    }
    private FisheyeDrawingProperties _properties;
    public FisheyeDrawingProperties Properties
    {
        get => _properties;
        set => _properties = value;
    }
}
