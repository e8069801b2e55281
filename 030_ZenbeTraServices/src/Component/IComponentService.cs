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
}

/// <summary>
/// A grid tile that shows a channel's stream or a recording (VideoGridItem in the controls).
/// </summary>
public interface IVideoGridItem
{
    Guid Id { get; }

    int Index { get; }

    ViewType ViewType { get; }

    bool IsEnabled { get; }

    bool IsOnGrid { get; }

    Visualization CurrentVisualization { get; set; }

    VideoRecord CurrentRecord { get; set; }

    ComponentConnection CurrentConnection { get; }

    VisualizationData CurrentData { get; }

    /// <summary>Native handle of the tile's video surface.</summary>
    IntPtr Handler { get; }

    void Connect(Channel channel, int sdkPort);

    void Reserve();

    void Pause();

    void Disconnect();
}
