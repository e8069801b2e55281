using ZenbeTra.Controls;
using ZenbeTra.Controls.Interfaces;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device;

namespace ZenbeTraViewer;

/// <summary>
/// The host's side of the video grid: PTZ, snapshot, audio, pause and closing go to the device
/// service for the tile's channel or play port (a snapshot also asks the device for its picture), and so does a seek; the other requests are only written to the console.
/// </summary>
public class GridHandler(DeviceService devices, VideoGrid grid) : IGridHandler
{
    private PTZCommand _moving = PTZCommand.invalid;

    private static void Log(string call, int index) => Console.WriteLine($"grid: {call} tile {index}");

    public void OnPTZ(int index, PTZCommand command, int p1, int p2, int sdkport)
    {
        var channel = grid.Overlay.GetItemForIndex(index)?.CurrentConnection.Channel;
        if (channel == null) return;
        // A let-go (invalid) stops the move going on.
        if (command == PTZCommand.invalid)
        {
            if (_moving != PTZCommand.invalid) devices.StopCommand(channel, _moving);
        }
        else devices.SendCommand(channel, command, p1, p2);
        _moving = command;
        Console.WriteLine($"grid: PTZ {command} tile {index}");
    }

    // The shown frame into a file, and the device's own picture of the tile's channel.
    public void OnSnapshot(int index, int sdkport)
    {
        Console.WriteLine($"grid: snapshot tile {index}: {devices.SnapPicture(sdkport, Path.Combine(Path.GetTempPath(), $"zenbetra-{sdkport}.bmp"))}");
        var channel = grid.Overlay.GetItemForIndex(index)?.CurrentConnection.Channel;
        if (channel != null)
            devices.SnapPicture(channel, image => Console.WriteLine($"grid: device picture of {channel.Name}: {image.Width}x{image.Height}"));
    }
    public void OnStartAudio(int index, int sdkport) => devices.StartAudio(sdkport);
    public void OnStopAudio(int index, int sdkport) => devices.StopAudio(sdkport);
    public void OnPause(int index, int sdkport) => devices.PauseChannel(sdkport);
    public void OnCloseChannel(int index) => devices.StopChannel(grid.Overlay.GetItemForIndex(index).CurrentConnection.SDKPort);
    public void OnCloseAllChannels() { foreach (var tile in grid.Items.Children.OfType<VideoGridItem>()) devices.StopChannel(tile.CurrentConnection.SDKPort); }
    public void OnItemSelected(int index) => Log(nameof(OnItemSelected), index);
    public void OnItemDeselected(int index) => Log(nameof(OnItemDeselected), index);
    // PTZ turned on from a tile: the grid shows PTZ, so a drag over that tile moves the camera.
    public void OnPTZSelected(int index, bool activated, int sdkport)
    {
        grid.ShowPTZ = activated;
        Log($"PTZ {(activated ? "on" : "off")}", index);
    }
    public void OnMoveFisheye(int SdkPort, EptzCommandParameter eptz) => Log(nameof(OnMoveFisheye), -1);
    public void OnBidirectionalAudio(int index, int sdkport) => Log(nameof(OnBidirectionalAudio), index);
    public void OnBidirectionalStop(int index, int sdkport) => Log(nameof(OnBidirectionalStop), index);
    public void OnStartRecording(int index, int sdkport) => Log(nameof(OnStartRecording), index);
    public void OnStopRecording(int index, int sdkport) => Log(nameof(OnStopRecording), index);
    public void OnStartPlaying(int index, int sdkport) => Log(nameof(OnStartPlaying), index);
    public void OnAspectRatioChange(int index, AspectRatio aspectRatio, int sdkport) => Log(nameof(OnAspectRatioChange), index);
    public void OnStreamTypeChange(int index, StreamType streamType, int sdkport) => Log(nameof(OnStreamTypeChange), index);
    public void OnFisheyeSelected(int index, bool activated, int sdkport) => Log(nameof(OnFisheyeSelected), index);
    public void OnItemDropped(int index, object data) => Log(nameof(OnItemDropped), index);
    public async void OnPlaybackTimeChanged(int index, DateTime time, IVideoGridItem component) => await devices.SetPlaybackTime(component.CurrentConnection.SDKPort, time);
    public void OnDownload(int index, int sdkport) => Log(nameof(OnDownload), index);
    public void OnStopDownload(int index, int sdkport) => Log(nameof(OnStopDownload), index);
    public void OnExportPartRecording(int index, int sdkport) => Log(nameof(OnExportPartRecording), index);
    public void OnPlay(int index, int sdkport) => Log(nameof(OnPlay), index);
    public void OnDigitalZoom(int index, DigitalZoomEventType type, double x, double y, int sdkport) => Log(nameof(OnDigitalZoom), index);
    public void OnToggleExpand(int index, ViewType type) => Log(nameof(OnToggleExpand), index);
}
