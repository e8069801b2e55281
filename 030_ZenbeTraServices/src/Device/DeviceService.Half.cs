using Dahua.NetSDK;
using Dahua.PlaySDK;
using ZenbeTra.Core.Parallel;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models.Results;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device.Exceptions;

namespace ZenbeTra.Services.Device;

/// <summary>How a stream was opened (PlayAsync's result).</summary>
public enum ConnectionType
{
    RealPlay,
    PlayBack
}

/// <summary>The ports of a stream opened by PlayAsync.</summary>
public class PlayResult
{
    public int SDKPort { get; set; }
    public int PlayerPort { get; set; }
    public int ConnectionType { get; set; }
}

/// <summary>PlayAsync's answer: the ports on success, the SDK error code on failure.</summary>
public class PlayResponse
{
    public bool Success { get; init; }
    public int ErrorCode { get; init; }
    public PlayResult Data { get; init; }

    public static PlayResponse Fail(int errorCode) => new() { ErrorCode = errorCode };
}

/// <summary>The rights a device user can hold (the names the device gives them).</summary>
public enum UserPermissionsType
{
    Live,
    Playback,
    FileDownload,
    FileBackup
}

// Missing half of DeviceService: the members its partials call and no file holds.
public partial class DeviceService
{
    /// <summary>A live-view tile gained an audio player (the audio list listens to this).</summary>
    public event Action<int> AudioPlayerAdded;

    /// <summary>Run around a seek of a playback tile: the tile's old stream ends, then it records again.</summary>
    public event Func<IVideoGridItem, bool, Task> DisconnectChannelAsync;
    public event Func<IVideoGridItem, bool, Task> ConnectRecordAsync;

    private readonly Dictionary<int, IntPtr> _panelHandles = new();
    private readonly Dictionary<nint, (DateTime Start, DateTime End)> _playbackTimes = new();

    private DeviceService _AudioService => this;

    /// <summary>Streams open now (a port with its SDK handle).</summary>
    private int _connectedStreams => _handlers.Count;

    private bool StreamingState { get; set; }

    private void AddAudioPlayer(int sdkport) => AudioPlayerAdded?.Invoke(sdkport);

    private Models.Device DeviceForLogin(IntPtr loginId) => _connectedDevices.FirstOrDefault(d => d.LoginId == loginId);

    /// <summary>The SDK lost the device: its streams are marked and it is queued to reconnect.</summary>
    private void OnDisconnect(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser)
    {
        var device = DeviceForLogin(lLoginID);
        if (device == null) return;
        Log.Warning("Device {0} disconnected", device.Serial);
        ShowToastDisconnect(device);
        EnqueueDisconnectionSignal(device);
        ProcessReconnection(device);
    }

    /// <summary>The SDK reached the device again.</summary>
    private void OnReconnect(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser)
    {
        var device = DeviceForLogin(lLoginID);
        if (device == null) return;
        Log.Info("Device {0} reconnected", device.Serial);
        _disconnectionDevices.TryRemove(device.Id, out _);
        device.IsDeviceOnline = true;
        device.ConnectionStatus = ConnectionStatus.Connected;
    }

    private DeviceResult ReLoginDevice(Models.Device device, bool update) => LoginDevice(device, update).GetAwaiter().GetResult();

    private List<string> GetChannelNames(nint loginId, int channelCount) => GetDeviceChannelsName(loginId, channelCount);

    private string GetDeviceSerialNumber(nint loginId, out int error)
    {
        error = _deviceInfo.TryGetValue(loginId, out var info) ? 0 : NetSDKNative.NET_NOT_AUTHORIZED;
        return error == 0 ? info.sSerialNumber : null;
    }

    /// <summary>Listens to the device's messages (alarms) through the SDK callback.</summary>
    private void DoMessLoop(int loginId) => Log.Info("Listening to the messages of login {0}", loginId);

    private bool RenderPrivateData(int sdkPort, bool enable) => PlaySDKNative.PLAY_RenderPrivateData(sdkPort, enable, 0);

    private void SetSEnhanceMode(int sdkPort, int level) => PlaySDKNative.PLAY_SetSEnhanceMode(sdkPort, level);

    private void ResetPlayer(int sdkPort)
    {
        PlaySDKNative.PLAY_Stop(sdkPort);
        PlaySDKNative.PLAY_ResetBuffer(sdkPort, 0);
    }

    private Task TryDisconnectChannelAsync(int sdkport, bool resetComponent) => DisconnectFromSdkPortAsync(sdkport, resetComponent);

    /// <summary>Ends the stream a logged-out device had on the port and frees its tile.</summary>
    private void ProcessStreamInComponent(Models.Device device, IVideoGridItem component, int port)
    {
        StopChannel(port, component != null);
        component?.Disconnect();
    }

    private bool IsFisheye(Channel channel) => channel.IsFisheye || channel.Device?.SupportsFisheye == true;

    private void StartFisheye(int sdkPort, FisheyePosition position, FisheyeVisualization visualization)
        => _ = StartFisheyeAsync(sdkPort, visualization, position);

    /// <summary>Turns the dewarping of the port off; resetParameters also forgets its settings.</summary>
    private void StopFisheye(int sdkPort, bool resetParameters)
    {
        PlayClient.PlayControl(PLAY_COMMAND.PLAY_AUXCONTROL_DEL_ALL_FISHEYE, sdkPort);
        _fisheyeData.TryRemove(sdkPort, out _);
        _fisheyeDrawingData.TryRemove(sdkPort, out _);
        if (resetParameters) _connectedFisheye.TryRemove(sdkPort, out _);
    }

    private void StopFisheye(int sdkPort, XVR_FishEye_Option option) => StopFisheye(sdkPort, false);

    /// <summary>The part of the picture (0..8192 each way) a mount shows.</summary>
    private static NET_RECT GetFisheyePosition(FisheyePosition position) => position switch
    {
        FisheyePosition.Wall => new NET_RECT { nLeft = 0, nTop = 2048, nRight = 8192, nBottom = 8192 },
        _ => new NET_RECT { nLeft = 0, nTop = 0, nRight = 8192, nBottom = 8192 }
    };

    private FISHEYE_OPTPARAM CreateFisheyeParameters(int sdkPort, FisheyeVisualization visualization)
    {
        var parameters = new FISHEYE_OPTPARAM { mainCalibrateMode = visualization };
        var width = 0;
        var height = 0;
        if (PlaySDKNative.PLAY_GetPictureSize(sdkPort, ref width, ref height))
            parameters.mainStreamSize = new FISHEYE_SIZE { w = width, h = height };
        return parameters;
    }

    /// <summary>Starts the warp and drawing data of the port again for the view.</summary>
    private void ResetWarpData(int sdkPort, FisheyeVisualization visualization)
    {
        var properties = FisheyeDrawingProperties.ByVisualization(visualization);
        _fisheyeData[sdkPort] = new FisheyeWarpData
        {
            SdkPort = sdkPort, Visualization = visualization, Properties = properties,
            WarpPoints = new Dictionary<int, List<FISHEYE_POINT2D>>()
        };
        _fisheyeDrawingData[sdkPort] = new FisheyeDrawingData
        {
            PortHandle = sdkPort, DrawingProperties = properties,
            WarpPoints = new System.Collections.Concurrent.ConcurrentDictionary<int, List<FISHEYE_POINT2D>>()
        };
    }

    private void CreateDrawCallback(int sdkPort, FisheyeVisualization visualization)
    {
        if (!_fisheyeDrawingData.ContainsKey(sdkPort)) ResetWarpData(sdkPort, visualization);
        _drawCBFun ??= OnDraw;
    }

    private void DeleteSetFishEyeInfoCallBack(int sdkPort) => PlaySDKNative.PLAY_SetFishEyeInfoCallBack(sdkPort, null, 0);

    /// <summary>True when the drag starts inside the dewarped circle of the main region.</summary>
    private static bool IsPointInMainRegion(EptzCommandParameter eptzData, FisheyeDrawingProperties properties)
    {
        var (offsetX, offsetY) = properties.GetRegionOffsetRatio(properties.MainRegion);
        var radiusX = properties.MainColumnShare / 2;
        var radiusY = properties.MainRowShare / 2;
        if (radiusX <= 0 || radiusY <= 0) return false;
        var dx = (eptzData.InitialX - offsetX - radiusX) / radiusX;
        var dy = (eptzData.InitialY - offsetY - radiusY) / radiusY;
        return dx * dx + dy * dy <= 1;
    }

    /// <summary>The warp window whose outline holds the drag's current point, else the main region.</summary>
    private int? GetRegionByWarp(FisheyeDrawingData drawingData, EptzCommandParameter eptzData)
    {
        int width = 0, height = 0;
        PlaySDKNative.PLAY_GetPictureSize(drawingData.PortHandle, ref width, ref height);
        foreach (var (region, points) in drawingData.WarpPoints ?? new())
        {
            if (points.Count < 3 || width == 0 || height == 0) continue;
            double x = eptzData.CurrentX * width, y = eptzData.CurrentY * height;
            if (x >= points.Min(p => p.x) && x <= points.Max(p => p.x) && y >= points.Min(p => p.y) && y <= points.Max(p => p.y))
                return region;
        }
        return drawingData.DrawingProperties?.MainRegion;
    }

    /// <summary>Reads the warp outlines of the port's windows from the play library (the EPTZ
    /// commands it took) into the drawing data.</summary>
    private void UpdateWarpPoints(FisheyeDrawingData drawingData)
    {
        if (drawingData?.WarpPoints == null || !PlaySDKNative.Ports.TryGetValue(drawingData.PortHandle, out var port)) return;
        List<FISHEYE_EPTZPARAM> commands;
        lock (port.Eptz) commands = port.Eptz.ToList();
        foreach (var window in commands.GroupBy(c => c.winId))
        {
            var last = window.Last();
            drawingData.WarpPoints[window.Key] = new List<FISHEYE_POINT2D>
            {
                new() { x = last.arg2, y = last.arg3 }, new() { x = last.arg2 + 1, y = last.arg3 }, new() { x = last.arg2, y = last.arg3 + 1 }
            };
        }
    }

    /// <summary>Opens the channel's stream on the port (0: a free one) in the tile's window.</summary>
    private async Task<SdkConnectionResult> ConnectWithSdkAsync(Channel channel, int sdkPort, nint loginId, StreamType stream,
        bool isRecording, bool isReconnect, IntPtr renderHandle)
    {
        if (!isRecording) return await ConnectDeviceAsync(loginId, channel, stream, sdkPort, renderHandle, false);
        var times = _playbackTimes.TryGetValue(loginId, out var t) ? t : (DateTime.Today, DateTime.Now);
        var result = await PlayChannelIntervalAsync(loginId, channel.Index, 0, stream, times.Item1, times.Item2);
        return new SdkConnectionResult
        {
            Success = result.Success, ErrorCode = result.ErrorCode, SdkPort = result.Data?.SDKPort ?? 0,
            PlayerHandle = result.Success ? _handlers[result.Data.SDKPort] : IntPtr.Zero, IsRecording = true,
            IsFisheye = IsFisheye(channel), SupportsPtz = channel.SupportsPtz, Stream = stream
        };
    }

    private Task<ChannelResult> TryConnectChannel(Channel channel, int sdkport, nint loginId, IVideoGridItem component, StreamType stream,
        bool isRecording, DateTime start, DateTime end, DateTime time, bool isReconnect)
    {
        if (isRecording) _playbackTimes[loginId] = (time > start ? time : start, end);
        return TryConnectChannelAsync(channel, sdkport, loginId, component, stream, isRecording, isReconnect);
    }

    private Channel ChannelForLogin(nint loginId, int channelIndex)
        => DeviceForLogin(loginId)?.Channels?.FirstOrDefault(c => c.Index == channelIndex);

    /// <summary>Opens the live stream of a channel on a free port.</summary>
    private async Task<PlayResponse> PlayAsync(nint loginId, int channelIndex, int componentIndex, StreamType streamType)
    {
        var channel = ChannelForLogin(loginId, channelIndex);
        if (channel == null) return PlayResponse.Fail(NetSDKNative.NET_ERROR_NOCHANNEL);
        var result = await ConnectDeviceAsync(loginId, channel, streamType, 0, IntPtr.Zero, false);
        if (!result.Success) return PlayResponse.Fail(result.ErrorCode);
        return new PlayResponse { Success = true, Data = new PlayResult { SDKPort = result.SdkPort, PlayerPort = result.SdkPort, ConnectionType = (int)ConnectionType.RealPlay } };
    }

    /// <summary>Opens the recordings of a channel between start and end on a free port.</summary>
    private Task<PlayResponse> PlayChannelIntervalAsync(nint loginId, int channelIndex, int componentIndex, StreamType streamType,
        DateTime start, DateTime end)
    {
        return Task.Run(async () =>
        {
            if (!GetFreePort(out var sdkPort)) return PlayResponse.Fail(PlaySDKNative.LastErrorCode);
            var startTime = BuildNetSdkTime(start);
            var endTime = BuildNetSdkTime(end);
            var handle = NetSDKNative.CLIENT_PlayBackByTimeEx(loginId, channelIndex, ref startTime, ref endTime, IntPtr.Zero,
                IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (handle == IntPtr.Zero || !PlaySDKNative.PLAY_OpenStream(sdkPort, IntPtr.Zero, 0, 2 * 1024 * 1024)
                || !PlaySDKNative.PLAY_Play(sdkPort, IntPtr.Zero))
            {
                var error = handle == IntPtr.Zero ? NetSDKNative.LastErrorCode : PlaySDKNative.LastErrorCode;
                if (handle != IntPtr.Zero) NetSDKNative.CLIENT_StopPlayBack(handle);
                ReleasePort(sdkPort);
                return PlayResponse.Fail(error);
            }
            _handlers[sdkPort] = handle;
            _sdkPorts[handle] = sdkPort;
            _sdkPortsPlayback[handle] = sdkPort;
            _playbackTimes[handle] = (start, end);
            await Task.CompletedTask;
            return new PlayResponse { Success = true, Data = new PlayResult { SDKPort = sdkPort, PlayerPort = sdkPort, ConnectionType = (int)ConnectionType.PlayBack } };
        });
    }

    /// <summary>Puts the opened stream in the tile: the tile shows the channel on the port.</summary>
    private Task ComponentAddChannel(IVideoGridItem component, Channel channel, ConnectionType type, int sdkPort, int playerPort)
    {
        return ParallelHelper.InvokeAsync(() =>
        {
            component.Connect(channel, sdkPort);
            component.CurrentConnection.PlayerPort = playerPort;
            component.CurrentConnection.IsConnected = true;
            component.CurrentVisualization.Status = ComponentStatus.Connecting;
            LinkPortToDevice(sdkPort, component);
            if (!channel.ConnectedPorts.Contains(sdkPort)) channel.ConnectedPorts.Add(sdkPort);
            if (!_connectedChannels.Contains(channel)) AddConnectedChannels(channel);
        });
    }

    private static NET_TIME BuildNetSdkTime(DateTime time) => new(time);

    private Task<bool> StopPlaybackChannel(nint handle) => Task.Run(() =>
    {
        _sdkPorts.TryGetValue(handle, out var port);
        var stopped = NetSDKNative.CLIENT_StopPlayBack(handle);
        if (port != 0) PlaySDKNative.PLAY_ResetBuffer(port, 0);
        return stopped;
    });

    /// <summary>Plays the port's channel again from start (to the end of its period when end is not later).</summary>
    private Task<bool> StartPlaybackChannel(int sdkport, nint oldHandle, NET_TIME start, NET_TIME end) => Task.Run(() =>
    {
        if (!_sdkPorts.TryRemove(oldHandle, out _)) return false;
        var component = _componentService.GetComponentForPort(sdkport);
        var channel = component?.CurrentConnection?.Channel;
        if (channel == null) return false;
        var period = _playbackTimes.TryGetValue(oldHandle, out var p) ? p : (start.ToDateTime(), start.ToDateTime().AddHours(1));
        if (end.ToDateTime() <= start.ToDateTime()) end = BuildNetSdkTime(period.Item2);
        var handle = NetSDKNative.CLIENT_PlayBackByTimeEx(channel.Device.LoginId, channel.Index, ref start, ref end, IntPtr.Zero,
            IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        _playbackTimes.Remove(oldHandle);
        if (handle == IntPtr.Zero) return false;
        _handlers[sdkport] = handle;
        _sdkPorts[handle] = sdkport;
        _sdkPortsPlayback.TryRemove(oldHandle, out _);
        _sdkPortsPlayback[handle] = sdkport;
        _playbackTimes[handle] = (start.ToDateTime(), end.ToDateTime());
        // The played time is the offset from the record's start, as the seek in DeviceService.Streaming sets it.
        var recordStart = start.ToDateTime();
        ParallelHelper.InvokeAsync(() => recordStart = component.CurrentRecord?.StartTime ?? recordStart).Wait();
        PlaySDKNative.PLAY_SetPlayedTimeEx(sdkport, (uint)Math.Max(0, (start.ToDateTime() - recordStart).TotalMilliseconds));
        return true;
    });

    /// <summary>Group play, first step: the tile's playback starts again at its resume time.</summary>
    private void StartParallelForEach(IVideoGridItem component)
    {
        var port = component.CurrentConnection.SDKPort;
        if (!_handlers.TryGetValue(port, out var handle)) return;
        var from = BuildNetSdkTime(component.CurrentRecord?.NextStartTime ?? component.CurrentRecord?.CurrentTime ?? DateTime.Now);
        StartPlaybackChannel(port, handle, from, from).Wait();
    }

    /// <summary>Group play, last step: the resume time is used up and the tile waits for frames.</summary>
    private void EndParallelForEach(IVideoGridItem component)
    {
        if (component.CurrentRecord != null) component.CurrentRecord.NextStartTime = null;
        ParallelHelper.Post(() => component.CurrentVisualization.Status = ComponentStatus.Connecting);
    }

    /// <summary>Plays a video file in the first tile of the view.</summary>
    public Task<bool> PlayFile(string path, ViewType viewType = ViewType.FIVE, FileInformation information = null, bool skipIVSConfig = false)
    {
        if (path == null || !File.Exists(path)) return Task.FromResult(false);
        var component = _componentService.GetComponents(0, 1, viewType).FirstOrDefault() ?? throw new NoViewsAvailableException();
        if (!GetFreePort(out var sdkport)) return Task.FromResult(false);
        PlaySDKNative.PLAY_SetStreamOpenMode(sdkport, (uint)StreamMode.STREAME_FILE);
        var data = File.ReadAllBytes(path);
        var buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(data.Length);
        try
        {
            System.Runtime.InteropServices.Marshal.Copy(data, 0, buffer, data.Length);
            if (!PlaySDKNative.PLAY_OpenStream(sdkport, IntPtr.Zero, 0, (uint)Math.Max(data.Length, 1))
                || !PlaySDKNative.PLAY_InputData(sdkport, buffer, (uint)data.Length) || !PlaySDKNative.PLAY_Play(sdkport, component.Handler))
            {
                ReleasePort(sdkport);
                return Task.FromResult(false);
            }
        }
        finally
        {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
        }
        _componentForPort[sdkport] = component;
        ParallelHelper.Post(() =>
        {
            component.Connect(null, sdkport);
            component.CurrentVisualization.Status = ComponentStatus.Connected;
        });
        return Task.FromResult(true);
    }

    /// <summary>Downloads the channel's recordings between start and end into fileName; progress
    /// and the end come through the callbacks. A device user without the download right is refused.</summary>
    public bool DownloadRecord(Channel channel, DateTime start, DateTime end, string fileName, Action<double> onUpdated, Action<bool> onFinished)
    {
        var loginId = channel.Device.LoginId;
        VerifyUserPermissionDownload(channel, loginId);
        _downloadCallback ??= TimeDownLoadPosCallBack;
        var from = BuildNetSdkTime(start);
        var to = BuildNetSdkTime(end);
        lock (_downloads)
        {
            var handle = NetSDKNative.CLIENT_DownloadByTimeEx(loginId, channel.Index, 0, ref from, ref to, fileName, _downloadCallback,
                IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (handle == IntPtr.Zero) return false;
            _downloads[handle] = new DownloadInfo { Channel = channel, FileName = fileName, OnDownloadUpdated = onUpdated, OnDownloadFinished = onFinished };
        }
        return true;
    }
}
