using System;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device;

namespace ZenbeTra.Controls.Interfaces;

/// <summary>
/// What a tile's overlay asks of the video grid (GridOverlay passes each call on to its VideoGrid).
/// </summary>
public interface IGridHandler
{
    void OnMoveFisheye(int SdkPort, EptzCommandParameter eptz);
    void OnItemSelected(int index);
    void OnItemDeselected(int index);
    void OnCloseChannel(int index);
    void OnCloseAllChannels();
    void OnStartAudio(int index, int sdkport);
    void OnStopAudio(int index, int sdkport);
    void OnBidirectionalAudio(int index, int sdkport);
    void OnBidirectionalStop(int index, int sdkport);
    void OnStartRecording(int index, int sdkport);
    void OnStopRecording(int index, int sdkport);
    void OnSnapshot(int index, int sdkport);
    void OnStartPlaying(int index, int sdkport);
    void OnAspectRatioChange(int index, AspectRatio aspectRatio, int sdkport);
    void OnStreamTypeChange(int index, StreamType streamType, int sdkport);
    void OnPTZ(int index, PTZCommand command, int p1, int p2, int sdkport);
    void OnPTZSelected(int index, bool activated, int sdkport);
    void OnFisheyeSelected(int index, bool activated, int sdkport);
    void OnItemDropped(int index, object data);
    void OnPlaybackTimeChanged(int index, DateTime time, IVideoGridItem component);
    void OnDownload(int index, int sdkport);
    void OnStopDownload(int index, int sdkport);
    void OnExportPartRecording(int index, int sdkport);
    void OnPlay(int index, int sdkport);
    void OnPause(int index, int sdkport);
    void OnDigitalZoom(int index, DigitalZoomEventType type, double x, double y, int sdkport);
    void OnToggleExpand(int index, ViewType type);
}
