using System;
using Avalonia;
using Avalonia.Controls;
using ZenbeTra.Controls.Helper;
using ZenbeTra.Controls.Interfaces;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device;

namespace ZenbeTra.Controls;

/// <summary>
/// The video grid: its tiles (its own children, one <see cref="VideoGridItem"/> a cell, also seen as
/// <see cref="Items"/>) under a <see cref="GridOverlay"/> that turns pointer and menu input on a
/// tile into calls here; a tile's overlay reads <see cref="ShowPTZ"/> from the tile's parent. Calls of
/// <see cref="IGridHandler"/> go on to the host's <see cref="Handler"/>; the playback-only ones
/// (speed, direction, loop, IVS, …) are raised as <see cref="PlaybackRequested"/>.
/// </summary>
public class VideoGrid : Grid
{
    public static readonly StyledProperty<int> SelectedIndexProperty =
        AvaloniaProperty.Register<VideoGrid, int>(nameof(SelectedIndex), -1);

    public int SelectedIndex
    {
        get => GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    public static readonly StyledProperty<bool> ShowPTZProperty = VideoGridItem.ShowPTZProperty.AddOwner<VideoGrid>();

    /// <summary>The host shows the PTZ pad (the tiles inherit it).</summary>
    public bool ShowPTZ
    {
        get => GetValue(ShowPTZProperty);
        set => SetValue(ShowPTZProperty, value);
    }

    /// <summary>The grid holding the tiles: this grid (the tiles come first, the overlay last).</summary>
    public Grid Items => this;

    public GridOverlay Overlay { get; }

    public IGridHandler? Handler { get; set; }

    /// <summary>Name of the call, tile index and SDK port.</summary>
    public event Action<string, int, int>? PlaybackRequested;

    public VideoGrid()
    {
        Overlay = new GridOverlay();
        Overlay.SetGrid(this);
        Children.Add(Overlay);
    }

    /// <summary>Fills the grid with size × size tiles of the given view type (eight by two for Grid8X2).</summary>
    public void SetLayout(VideoLayout layout, ViewType type)
    {
        var (size, rows) = layout.Dimensions();
        Children.RemoveAll(Children.OfType<VideoGridItem>().ToList());
        this.Split(size, rows);
        for (var i = 0; i < size * rows; i++)
        {
            var tile = new VideoGridItem(i, type);
            SetRow(tile, i / size);
            SetColumn(tile, i % size);
            Children.Insert(i, tile);
        }
        SetRowSpan(Overlay, rows);
        SetColumnSpan(Overlay, size);
        Overlay.UpdateSize(layout);
    }

    private void Raise(string name, int index, int sdkport) => PlaybackRequested?.Invoke(name, index, sdkport);

    internal void OnItemSelected(int index) { SelectedIndex = index; Handler?.OnItemSelected(index); }
    internal void OnItemDeselected(int index) { if (SelectedIndex == index) SelectedIndex = -1; Handler?.OnItemDeselected(index); }
    internal void OnMoveFisheye(int sdkPort, EptzCommandParameter eptz) => Handler?.OnMoveFisheye(sdkPort, eptz);
    internal void OnCloseChannel(int index) => Handler?.OnCloseChannel(index);
    internal void OnCloseAllChannels() => Handler?.OnCloseAllChannels();
    internal void OnStartAudio(int index, int sdkport) => Handler?.OnStartAudio(index, sdkport);
    internal void OnStopAudio(int index, int sdkport) => Handler?.OnStopAudio(index, sdkport);
    internal void OnStartBidirectionalAudio(int index, int sdkport) => Handler?.OnBidirectionalAudio(index, sdkport);
    internal void OnStopBidirectionalAudio(int index, int sdkport) => Handler?.OnBidirectionalStop(index, sdkport);
    internal void OnStartRecording(int index, int sdkport) => Handler?.OnStartRecording(index, sdkport);
    internal void OnStopRecording(int index, int sdkport) => Handler?.OnStopRecording(index, sdkport);
    internal void OnSnapshot(int index, int sdkport) => Handler?.OnSnapshot(index, sdkport);
    internal void OnStartPlaying(int index, int sdkport) => Handler?.OnStartPlaying(index, sdkport);
    internal void OnAspectRatioChange(int index, AspectRatio ratio, int sdkport) => Handler?.OnAspectRatioChange(index, ratio, sdkport);
    internal void OnStreamTypeChange(int index, StreamType type, int sdkport) => Handler?.OnStreamTypeChange(index, type, sdkport);
    internal void OnPTZ(int index, PTZCommand command, int p1, int p2, int sdkport) => Handler?.OnPTZ(index, command, p1, p2, sdkport);
    internal void OnPTZSelected(int index, bool activated, int sdkport) => Handler?.OnPTZSelected(index, activated, sdkport);
    internal void OnFisheyeSelected(int index, bool activated, int sdkport) => Handler?.OnFisheyeSelected(index, activated, sdkport);
    internal void OnItemDropped(int index, object data) => Handler?.OnItemDropped(index, data);
    internal void OnPlaybackTimeChanged(int index, DateTime time, IVideoGridItem component) => Handler?.OnPlaybackTimeChanged(index, time, component);
    internal void OnDownload(int index, int sdkport) => Handler?.OnDownload(index, sdkport);
    internal void OnStopDownload(int index, int sdkport) => Handler?.OnStopDownload(index, sdkport);
    internal void OnExportPartRecording(int index, int sdkport) => Handler?.OnExportPartRecording(index, sdkport);
    internal void OnPlay(int index, int sdkport) => Handler?.OnPlay(index, sdkport);
    internal void OnPause(int index, int sdkport) => Handler?.OnPause(index, sdkport);
    internal void OnDigitalZoom(int index, DigitalZoomEventType type, double x, double y, int sdkport) => Handler?.OnDigitalZoom(index, type, x, y, sdkport);
    internal void OnDigitalZoom(int index, DigitalZoomEventParameters parameters, int sdkport) => Handler?.OnDigitalZoom(index, parameters.Type, parameters.X, parameters.Y, sdkport);
    internal void OnToggleExpand(int index, ViewType type) => Handler?.OnToggleExpand(index, type);
    internal void OnVideoSynchronization(object obj) => Raise(nameof(OnVideoSynchronization), obj as int? ?? -1, 0);
    internal void OnLastEvent(int index, VideoGridItem component) => Raise(nameof(OnLastEvent), index, 0);
    internal void OnNextEvent(int index, IVideoGridItem component) => Raise(nameof(OnNextEvent), index, 0);
    internal void OnToggleExpandFileView() => Raise(nameof(OnToggleExpandFileView), SelectedIndex, 0);
    internal void OnStopPlaybackFile() => Raise(nameof(OnStopPlaybackFile), SelectedIndex, 0);
    internal void OnIVSChanged(int index, int sdkport) => Raise(nameof(OnIVSChanged), index, sdkport);
    internal void OnNoiseReduction(int index, int sdkport) => Raise(nameof(OnNoiseReduction), index, sdkport);
    internal void OnColorAdjustments(int index, int sdkport) => Raise(nameof(OnColorAdjustments), index, sdkport);
    internal void OnPlayBackDirection(int index, int sdkport) => Raise(nameof(OnPlayBackDirection), index, sdkport);
    internal void OnIncreaseSpeed(int index, int sdkport) => Raise(nameof(OnIncreaseSpeed), index, sdkport);
    internal void OnDecreaseSpeed(int index, int sdkport) => Raise(nameof(OnDecreaseSpeed), index, sdkport);
    internal void OnPlayLoop(int index, int sdkport) => Raise(nameof(OnPlayLoop), index, sdkport);
}
