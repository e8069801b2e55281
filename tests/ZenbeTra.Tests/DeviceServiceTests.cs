using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Dahua.NetSDK;
using Dahua.PlaySDK;
using Splat;
using ZenbeTra.Controls;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Analytics;
using ZenbeTra.Services.Calendar;
using ZenbeTra.Services.CallazoAccount;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Cryptography;
using ZenbeTra.Services.Device;
using ZenbeTra.Services.Device.Exceptions;
using ZenbeTra.Services.GlobalSettings;
using ZenbeTra.Services.Information;
using ZenbeTra.Services.Message;
using ZenbeTra.Services.Storage;
using ZenbeTra.Services.Toast;
using ZenbeTra.Services.Tunneling;
using ZenbeTra.Services.User;

namespace ZenbeTra.Tests;

public class DeviceServiceTests : AppDataTest
{
    private readonly StandInDevice _camera = new("SN-1", "admin", "secret", "Door", "Yard");
    private SQLiteStorageService _storage;
    private ComponentService _components;

    /// <summary>DeviceService as a host builds it, over the camera SDK stand-in.</summary>
    private DeviceService Start()
    {
        var analytics = new AnalyticsService();
        Locator.CurrentMutable.RegisterConstant<IAnalyticsService>(analytics);
        var settings = new FileGlobalSettingsService(new CryptographyService());
        _storage = new SQLiteStorageService(new InformationService(), settings);
        var account = new CallazoAccountService(new HttpClient { BaseAddress = new Uri("http://127.0.0.1:9/") });
        var users = new UserService(_storage, new MessageService(), new InformationService(), account, settings);
        var toasts = new ToastService(new MessageService());
        _components = new ComponentService(toasts);
        var devices = new DeviceService(_components, analytics, new TunnelingService(), toasts, users, new MessageService());
        Locator.CurrentMutable.RegisterConstant<IUserService>(users);
        Locator.CurrentMutable.RegisterConstant<IDeviceService>(devices);
        return devices;
    }

    private ZenbeTra.Models.Device Camera(string password = "secret", ushort? port = null)
    {
        var device = new ZenbeTra.Models.Device
        {
            Id = Guid.NewGuid().ToString(), Serial = "SN-1", Name = "Hall", Address = "127.0.0.1",
            ServicePort = port ?? _camera.Port, UserName = "admin", Password = password
        };
        device.Channels = new ObservableCollection<Channel>(new[] { "Door", "Yard" }
            .Select((name, i) => new Channel { Id = i + 1, Name = name, Index = i, Device = device }));
        return device;
    }

    private ComponentServiceTests.Tile Tile(int index, ViewType view = ViewType.LiveView)
    {
        var tile = new ComponentServiceTests.Tile { Index = index, ViewType = view };
        _components.RegisterComponent(tile);
        return tile;
    }

    private void Stop()
    {
        _camera.Dispose();
        _storage._context.Dispose();
    }

    [AvaloniaFact]
    public async Task LogsInPlaysLiveAndPlaybackSnapsMovesListsDaysAndLogsOut()
    {
        var service = Start();
        _camera.Recordings.Add((0, new DateTime(2026, 11, 3, 10, 0, 0), new DateTime(2026, 11, 3, 11, 0, 0)));
        var device = Camera();
        Assert.True((await service.ConnectDevice(device)).IsSuccess);
        Assert.Contains(device, service.ConnectedDevices);

        var live = new VideoGridItem(0, ViewType.LiveView);
        _components.RegisterComponent(live);
        Assert.True(await service.PlayChannel(device.Channels[1], live, StreamType.Main));
        Dispatcher.UIThread.RunJobs();
        var port = live.CurrentConnection.SDKPort;
        Assert.Same(device.Channels[1], live.CurrentConnection.Channel);
        Assert.Equal(ComponentStatus.Connecting, live.CurrentVisualization.Status);
        Assert.True(PlaySDKNative.Ports[port].Playing);

        var picture = Path.Combine(Folder, "snap.bmp");
        Assert.True(service.SnapPicture(port, picture));
        Assert.Equal((byte)'B', File.ReadAllBytes(picture)[0]);
        // The device's picture (a BMP) reaches the callback decoded.
        var size = (Width: 0f, Height: 0f);
        Assert.True(service.SnapPicture(device.Channels[1], image => size = (image.Width, image.Height)));
        Assert.Equal((64f, 48f), size);

        service.SendCommand(device.Channels[1], PTZCommand.Up, 0, 4);
        service.StopCommand(device.Channels[1], PTZCommand.Up);
        Assert.Equal(new[] { $"1 {(int)PTZCommand.Up} 0 4 0 False", $"1 {(int)PTZCommand.Up} 0 0 0 True" }, _camera.Commands);

        device.Channels[0].RecordingSelected = true;
        var calendar = new CalendarService(service) { IsChannelsSelected = true, UpdateMonthMode = () => { }, CurrentMonth = new DateTime(2026, 11, 1) };
        await calendar.UpdateCalendar(new List<ZenbeTra.Models.Device> { device }, StreamType.Main);
        Assert.Equal(new[] { new DateTime(2026, 11, 3) }, calendar.DaysWithRecordings);

        var playback = Tile(1, ViewType.Record);
        Assert.True(await service.PlayChannelInterval(device.Channels[0], playback, new DateTime(2026, 11, 3, 10, 0, 0),
            new DateTime(2026, 11, 3, 11, 0, 0), null));
        Dispatcher.UIThread.RunJobs();
        Assert.True(PlaySDKNative.Ports[playback.CurrentConnection.SDKPort].Playing);
        service.PausePlayback(playback.CurrentConnection.SDKPort);
        Dispatcher.UIThread.RunJobs();
        Assert.True(PlaySDKNative.Ports[playback.CurrentConnection.SDKPort].Paused);

        await service.DisconnectDevice(device);
        Assert.Equal(IntPtr.Zero, device.LoginId);
        Assert.Empty(service.ConnectedDevices);
        Stop();
    }

    [AvaloniaFact]
    public async Task ConnectsAChannelsRecordingsThroughTheSdkConnect()
    {
        var service = Start();
        var device = Camera();
        Assert.True((await service.ConnectDevice(device)).IsSuccess);

        var result = await service.ConnectDeviceAsync(device.LoginId, device.Channels[0], StreamType.Main, 0, IntPtr.Zero, true);

        Assert.True(result.Success);
        Assert.NotEqual(IntPtr.Zero, result.PlayerHandle);
        Assert.True(PlaySDKNative.Ports[result.SdkPort].Playing);
        Stop();
    }

    [AvaloniaFact]
    public async Task DownloadsARecordingOnlyWithTheUsersBackupRight()
    {
        var service = Start();
        var device = Camera();
        Assert.True((await service.ConnectDevice(device)).IsSuccess);
        var file = Path.Combine(Folder, "door.dav");
        var finished = new TaskCompletionSource<bool>();
        var start = new DateTime(2026, 11, 3, 10, 0, 0);

        Assert.True(service.DownloadRecord(device.Channels[0], start, start.AddSeconds(3), file, null, ok => finished.TrySetResult(ok)));
        Assert.True(await finished.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.True(new FileInfo(file).Length > 0);

        _camera.UserRights.Remove(3);
        Assert.Throws<UserPermissionDownloadException>(() =>
            service.DownloadRecord(device.Channels[0], start, start.AddSeconds(3), file, null, null));
        Stop();
    }

    [AvaloniaFact]
    public async Task WrongPasswordAndAnOfflineDeviceAreRefused()
    {
        var service = Start();
        var wrong = await service.ConnectDevice(Camera("wrong"));
        Assert.False(wrong.IsSuccess);
        Assert.Equal(IntPtr.Zero, wrong.LoginId);

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var closedPort = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var offline = await service.ConnectDevice(Camera(port: closedPort));
        Assert.False(offline.IsSuccess);
        Assert.Empty(service.ConnectedDevices);
        Assert.Equal(0, _camera.Logins);
        Stop();
    }

    [AvaloniaFact]
    public async Task ADeviceGoingOfflineIsMarkedAndQueuedToReconnect()
    {
        var service = Start();
        var device = Camera();
        Assert.True((await service.ConnectDevice(device)).IsSuccess);
        Assert.Equal(ConnectionStatus.Connected, device.ConnectionStatus);

        _camera.Dispose();
        service.SendCommand(device.Channels[0], PTZCommand.Up, 0, 1);
        for (var i = 0; i < 50 && device.ConnectionType != Connection.Stopped; i++) await Task.Delay(100);

        Assert.Equal(ConnectionStatus.Reconnecting, device.ConnectionStatus);
        Assert.False(device.IsDeviceOnline);
        Assert.Equal(Connection.Stopped, device.ConnectionType);
        _storage._context.Dispose();
    }

    [AvaloniaFact]
    public async Task ADirectP2PDeviceIsMarkedDisconnectedOnlyAfterItsLogout()
    {
        var service = Start();
        var device = Camera();
        Assert.True((await service.ConnectDevice(device)).IsSuccess);
        device.ConnectionType = Connection.DirectP2P;
        var loginAtDisconnected = (nint)(-1);
        device.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(device.ConnectionStatus)) loginAtDisconnected = device.LoginId;
        };

        Assert.True(await service.DisconnectDevice(device));
        Assert.Equal(IntPtr.Zero, loginAtDisconnected);
        Stop();
    }

    [AvaloniaFact]
    public async Task TimelineSpeedReturnsToNormal()
    {
        var service = Start();
        var device = Camera();
        Assert.True((await service.ConnectDevice(device)).IsSuccess);
        var tile = Tile(1, ViewType.Record);
        Assert.True(await service.PlayChannelInterval(device.Channels[0], tile, new DateTime(2026, 11, 3, 10, 0, 0),
            new DateTime(2026, 11, 3, 11, 0, 0), null));
        Dispatcher.UIThread.RunJobs();
        tile.CurrentRecord = new VideoRecord();
        // The stand-in's step count of this login's playback (0 at normal speed).
        var plays = (System.Collections.IDictionary)typeof(NetSDKNative).GetField("Plays", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null)!;
        object Field(object play, string name) => play.GetType().GetField(name)!.GetValue(play)!;
        int Steps() => plays.Values.Cast<object>().Where(p => (nint)Field(p, "LoginId") == device.LoginId).Select(p => (int)Field(p, "Speed")).Single();

        foreach (var speed in new[] { 5, 6, 3 })
        {
            tile.CurrentRecord.Speed = speed;
            await service.SetPlaybackSpeedForGroup(new[] { tile }, speed, false);
            Assert.Equal(speed - 3, Steps());
        }
        Stop();
    }

    /// <summary>Logs in to the stand-in camera and plays its second channel live in a grid tile.</summary>
    private async Task<(DeviceService, ZenbeTra.Models.Device, VideoGridItem)> PlayLive()
    {
        var service = Start();
        var device = Camera();
        Assert.True((await service.ConnectDevice(device)).IsSuccess);
        var live = new VideoGridItem(0, ViewType.LiveView);
        _components.RegisterComponent(live);
        Assert.True(await service.PlayChannel(device.Channels[1], live, StreamType.Main));
        Dispatcher.UIThread.RunJobs();
        return (service, device, live);
    }

    [AvaloniaFact]
    public async Task TwoWayTalkOpensOnTheDeviceAndCloses()
    {
        var (service, device, live) = await PlayLive();
        Assert.True((await service.StartBidirectional(device.Channels[1])).Success);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(1, _camera.Talks);
        Assert.NotEqual(IntPtr.Zero, live.BidirectionalHandle);
        Assert.True(device.Channels[1].IsPlayingBidirectional);

        service.StopAudioBidirectionalChannel(live.CurrentConnection.SDKPort);
        Dispatcher.UIThread.RunJobs();
        Assert.False(device.Channels[1].IsPlayingBidirectional);
        Assert.False(NETClient.StopTalk(live.BidirectionalHandle));
        Stop();
    }

    [AvaloniaFact]
    public async Task TalkThatTheDeviceRefusesIsAFailure()
    {
        var (service, device, live) = await PlayLive();
        _camera.Dispose();
        Assert.False((await service.StartBidirectional(device.Channels[1])).Success);
        Assert.False(device.Channels[1].IsPlayingBidirectional);
        Stop();
    }

    [AvaloniaFact]
    public async Task StoppingAudioStopsBothSoundsItStarted()
    {
        var (service, device, live) = await PlayLive();
        var port = live.CurrentConnection.SDKPort;
        Assert.True(service.StartAudio(port));
        Assert.Equal(port, PlaySDKNative.SoundPort);
        Assert.True(service.StopAudio(port));
        Assert.False(PlaySDKNative.Ports[port].Sound);
        Assert.Equal(0, PlaySDKNative.SoundPort);
        Stop();
    }

    [AvaloniaFact]
    public async Task RecordsALiveChannelToAFileUntilStopped()
    {
        var (service, device, live) = await PlayLive();
        var port = live.CurrentConnection.SDKPort;
        var file = Path.Combine(Folder, "yard.dav");
        Assert.True(await service.StartRecording(port, file));
        Dispatcher.UIThread.RunJobs();
        Assert.True(device.Channels[1].IsRecording);
        Assert.Equal((byte)'B', File.ReadAllBytes(file)[0]);

        Assert.True(await service.StopRecording(port));
        Assert.False(device.Channels[1].IsRecording);
        Assert.False(await service.StopRecording(port));
        Stop();
    }

    [AvaloniaFact]
    public async Task ConvertsAFileThroughAPlayPort()
    {
        var service = Start();
        var source = Path.Combine(Folder, "in.dav");
        var target = Path.Combine(Folder, "out.avi");
        var content = Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray();
        File.WriteAllBytes(source, content);
        var progress = new List<double>();

        Assert.Equal(1, await service.ConvertFile(7, source, target, FileFormat.AVI, progress.Add));
        Assert.Equal(content, File.ReadAllBytes(target));
        Assert.True(progress.Count > 0 && progress[^1] == 1);
        Assert.False(service.IsConvertingFile(7));
        Assert.Equal(0, await service.ConvertFile(7, Path.Combine(Folder, "missing.dav"), target, FileFormat.AVI));
        Stop();
    }

    [AvaloniaFact]
    public async Task DewarpsAFisheyeChannelAndRotatesItsWindows()
    {
        var (service, device, live) = await PlayLive();
        var port = live.CurrentConnection.SDKPort;
        await service.StartFisheyeAsync(port, FisheyeVisualization.OriginalWithThreeSecondaries, FisheyePosition.Ceiling, live);
        await service.StartFisheyeAsync(port, FisheyeVisualization.OriginalWithThreeSecondaries, FisheyePosition.Ceiling);
        Assert.True(live.CurrentVisualization.IsFisheyeActive);
        Assert.Equal(FisheyeVisualization.OriginalWithThreeSecondaries, live.CurrentVisualization.FisheyeVisualization);
        // A wall view is not one of a ceiling mount's views: the original picture is shown instead.
        await service.StartFisheyeAsync(port, FisheyeVisualization.Wall2C, FisheyePosition.Ceiling);
        Assert.Equal(FisheyeVisualization.Original, live.CurrentVisualization.FisheyeVisualization);
        await service.StartFisheyeAsync(port, FisheyeVisualization.OriginalWithThreeSecondaries, FisheyePosition.Ceiling);

        // A drag in the lower right window (not the main one) rotates it: move mode, then the rotation.
        service.MoveFisheye(IntPtr.Zero, new EptzCommandParameter { InitialX = 0.75, InitialY = 0.75, DeltaX = 4, DeltaY = 3 }, port);
        var sent = PlaySDKNative.Ports[port].Eptz;
        Assert.Equal(new[] { FISHEYE_EPTZCMD.FOUR_WARP_MOVE_WINS_ZOOM_OUT, FISHEYE_EPTZCMD.FOUR_WARP_CENTER_ROTATION_SETEX }, sent.Select(e => e.ePtzCmd));
        Assert.Equal((3, 2, 4, 6), (sent[1].winId, sent[1].arg1, sent[1].arg2, sent[1].arg3));
        Stop();
    }
}
