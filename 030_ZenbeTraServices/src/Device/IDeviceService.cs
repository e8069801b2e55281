using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models.Results;
using ZenbeTra.Services.Component;

namespace ZenbeTra.Services.Device;

/// <summary>
/// Devices and their streams on the camera SDK: login, live view and playback of channels in grid
/// tiles (addressed by the SDK port of their stream), and the days with recordings.
/// </summary>
public interface IDeviceService
{
    List<ZenbeTra.Models.Device> ConnectedDevices { get; }

    Task<DeviceResult> ConnectDevice(ZenbeTra.Models.Device device);

    Task<bool> DisconnectDevice(ZenbeTra.Models.Device device);

    Task<(bool, IVideoGridItem)> PlayChannel(Channel channel, int componentIndex, StreamType streamType);

    Task<bool> PlayChannel(Channel channel, IVideoGridItem component, StreamType streamType);

    Task<bool> PlayChannelInterval(Channel channel, IVideoGridItem component, DateTime start, DateTime end, DateTime? currentTime,
        StreamType streamType = StreamType.Main);

    Task<bool> PlayFile(string path, ViewType viewType = ViewType.FIVE, FileInformation information = null, bool skipIVSConfig = false);

    void PauseChannel(int sdkport);

    void PausePlayback(int sdkport);

    void StopChannel(int sdkport, bool resetComponent = true);

    Task SetPlaybackTime(int sdkport, DateTime playbackTime, bool isVideoSynchronization = false, bool isAutoPlay = true);

    uint GetPlayedTime(int sdkPort);

    DateTime? GetPlayedTimeDateTime(int sdkPort);

    void ChangeResolution(int sdkPort, int width, int height);

    /// <summary>The days between start and end on which the channel has recordings of the stream.</summary>
    Task<CalendarVideoRecord> GetDatesWithRecords(Channel channel, DateTime start, DateTime end, StreamType streamType);

    void FinalizeAllSessionsAndSendReport();
}
