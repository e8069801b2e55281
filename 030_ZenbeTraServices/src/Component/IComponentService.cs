using ZenbeTra.Models;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Services.Component;

/// <summary>
/// The grid tiles of the views, found by index, by the SDK port of their stream, or all.
/// </summary>
public interface IComponentService
{
    int AvailableComponents(ViewType type);

    int TotalComponents(ViewType type);

    bool RegisterComponent(IVideoGridItem item);

    IVideoGridItem GetComponentForPort(int sdkport);

    IVideoGridItem GetComponentForIndex(int index, ViewType type);

    IEnumerable<IVideoGridItem> GetComponents(int startIndex, int count, ViewType type);

    IEnumerable<IVideoGridItem> GetAllComponents();

    List<IVideoGridItem> GetAllComponentsConcurrent();

    IEnumerable<IVideoGridItem> GetAllActiveComponents();

    Task DeactivateComponent(IVideoGridItem component);

    Task ReactivateComponent(IVideoGridItem component);

    void DeleteComponents();

    /// <summary>The tile the user picked last.</summary>
    IVideoGridItem CurrentComponent { get; set; }

    /// <summary>The tiles of the grid on screen.</summary>
    ComponentGrid GetCurrentGrid();
}

/// <summary>The tiles of a grid.</summary>
public record ComponentGrid(IEnumerable<IVideoGridItem> Children);

/// <summary>
/// A grid tile that shows a channel's stream or a recording (VideoGridItem in the controls).
/// </summary>
public interface IVideoGridItem
{
    Guid Id { get; }

    int Index { get; }

    ViewType ViewType { get; }

    bool IsEnabled { get; set; }

    bool IsOnGrid { get; }

    Visualization CurrentVisualization { get; set; }

    VideoRecord CurrentRecord { get; set; }

    ComponentConnection CurrentConnection { get; set; }

    /// <summary>The tile's status and aspect are those of its visualization.</summary>
    ComponentStatus Status { get => CurrentVisualization.Status; set => CurrentVisualization.Status = value; }

    AspectRatio AspectRatio { get => CurrentVisualization.AspectRatio; set => CurrentVisualization.AspectRatio = value; }

    /// <summary>The SDK port the tile shows.</summary>
    int CurrentId => CurrentConnection?.SDKPort ?? 0;

    /// <summary>Handle of the two-way talk opened from this tile.</summary>
    nint BidirectionalHandle { get; set; }

    void Refresh();

    void HideControls();

    VisualizationData CurrentData { get; }

    /// <summary>Native handle of the tile's video surface.</summary>
    IntPtr Handler { get; }

    void Connect(Channel channel, int sdkPort);

    void Reserve();

    void Pause();

    void Disconnect();
}
