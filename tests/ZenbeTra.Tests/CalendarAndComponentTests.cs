using System.Collections.ObjectModel;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Models.Results;
using ZenbeTra.Services.Calendar;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Device;

namespace ZenbeTra.Tests;

public class CalendarServiceTests
{
    /// <summary>
    /// Answers the calendar's questions for two devices: "AB1" logs in and has recordings on given
    /// days per channel, "OFF" refuses the login.
    /// </summary>
    private class RecordingDevices : IDeviceService
    {
        public Dictionary<int, int[]> DaysByChannel { get; } = new();
        public List<ZenbeTra.Models.Device> ConnectedDevices { get; } = new();

        public Task<DeviceResult> ConnectDevice(ZenbeTra.Models.Device device)
        {
            var ok = device.Serial != "OFF";
            if (ok) ConnectedDevices.Add(device);
            return Task.FromResult(new DeviceResult { IsSuccess = ok });
        }

        public Task<CalendarVideoRecord> GetDatesWithRecords(Channel channel, DateTime start, DateTime end, StreamType streamType)
        {
            if (channel.Device.Serial == "OFF")
                throw new InvalidOperationException("Error Code: 9");
            var days = DaysByChannel.GetValueOrDefault(channel.Id, Array.Empty<int>());
            return Task.FromResult(new CalendarVideoRecord
            {
                Channel = channel, StartTime = start, EndTime = end, StreamType = streamType,
                Dates = days.Select(d => new DateTime(start.Year, start.Month, d, 10, 0, 0)).ToList()
            });
        }

        public Task<bool> DisconnectDevice(ZenbeTra.Models.Device device) => throw new NotSupportedException();
        public Task<(bool, IVideoGridItem)> PlayChannel(Channel channel, int componentIndex, StreamType streamType) => throw new NotSupportedException();
        public Task<bool> PlayChannel(Channel channel, IVideoGridItem component, StreamType streamType) => throw new NotSupportedException();
        public Task<bool> PlayChannelInterval(Channel channel, IVideoGridItem component, DateTime start, DateTime end, DateTime? currentTime, StreamType streamType = StreamType.Main) => throw new NotSupportedException();
        public Task<bool> PlayFile(string path, ViewType viewType = ViewType.FIVE, FileInformation information = null, bool skipIVSConfig = false) => throw new NotSupportedException();
        public void PauseChannel(int sdkport) => throw new NotSupportedException();
        public void PausePlayback(int sdkport) => throw new NotSupportedException();
        public void StopChannel(int sdkport, bool resetComponent = true) => throw new NotSupportedException();
        public Task SetPlaybackTime(int sdkport, DateTime playbackTime, bool isVideoSynchronization = false, bool isAutoPlay = true) => throw new NotSupportedException();
        public uint GetPlayedTime(int sdkPort) => throw new NotSupportedException();
        public DateTime? GetPlayedTimeDateTime(int sdkPort) => throw new NotSupportedException();
        public void ChangeResolution(int sdkPort, int width, int height) => throw new NotSupportedException();
        public void FinalizeAllSessionsAndSendReport() => throw new NotSupportedException();
    }

    private static ZenbeTra.Models.Device NewDevice(string serial, params (int id, bool selected)[] channels)
    {
        var device = new ZenbeTra.Models.Device { Id = serial, Serial = serial };
        device.Channels = new ObservableCollection<Channel>(channels.Select((c, i) => new Channel { Id = c.id, Index = i, Device = device, RecordingSelected = c.selected }));
        return device;
    }

    [Fact]
    public async Task ListsTheDaysWithRecordingsOfTheSelectedChannels()
    {
        var devices = new RecordingDevices();
        devices.DaysByChannel[1] = new[] { 3, 7 };
        devices.DaysByChannel[2] = new[] { 7, 21 };
        devices.DaysByChannel[3] = new[] { 30 };
        var calendar = new CalendarService(devices) { IsChannelsSelected = true };
        var updates = 0;
        calendar.UpdateMonthMode = () => updates++;
        calendar.CurrentMonth = new DateTime(2024, 4, 1);

        // Channel 3 is not selected; the offline device adds nothing.
        await calendar.UpdateCalendar(new List<ZenbeTra.Models.Device> { NewDevice("AB1", (1, true), (2, true), (3, false)), NewDevice("OFF", (4, true)) }, StreamType.Main);

        Assert.Equal(new[] { 3, 7, 21 }, calendar.DaysWithRecordings.Select(d => d.Day).OrderBy(d => d));
        Assert.All(calendar.DaysWithRecordings, d => Assert.Equal(new DateTime(2024, 4, 1), new DateTime(d.Year, d.Month, 1)));
        Assert.Equal(1, updates);
    }
}

public class ComponentServiceTests
{
    internal class Tile : IVideoGridItem
    {
        public Guid Id { get; } = Guid.NewGuid();
        public int Index { get; init; }
        public ViewType ViewType { get; init; }
        public bool IsEnabled { get; set; } = true;
        public bool IsOnGrid { get; init; } = true;
        public Visualization CurrentVisualization { get; set; } = new();
        public VideoRecord CurrentRecord { get; set; }
        public ComponentConnection CurrentConnection { get; set; } = new();
        public nint BidirectionalHandle { get; set; }
        public void Refresh() { }
        public void HideControls() { }
        public VisualizationData CurrentData { get; } = new();
        public IntPtr Handler => IntPtr.Zero;
        public void Connect(Channel channel, int sdkPort) { CurrentConnection.Channel = channel; CurrentConnection.SDKPort = sdkPort; }
        public void Reserve() { }
        public void Pause() { }
        public void Disconnect() { }
    }

    [Fact]
    public void FindsTilesByIndexPortAndView()
    {
        var service = new ZenbeTra.Services.Component.ComponentService(new ZenbeTra.Services.Toast.ToastService(new ZenbeTra.Services.Message.MessageService()));
        var live0 = new Tile { Index = 0, ViewType = ViewType.LiveView };
        var live1 = new Tile { Index = 1, ViewType = ViewType.LiveView };
        var hidden = new Tile { Index = 2, ViewType = ViewType.LiveView, IsOnGrid = false };
        var playback = new Tile { Index = 0, ViewType = ViewType.Playback };
        foreach (var tile in new[] { live0, live1, hidden, playback })
            service.RegisterComponent(tile);
        live1.Connect(new Channel { Id = 5 }, 42);

        Assert.Same(live0, service.GetComponentForIndex(0, ViewType.LiveView));
        Assert.Same(playback, service.GetComponentForIndex(0, ViewType.Playback));
        Assert.Same(live1, service.GetComponentForPort(42));
        Assert.Equal(2, service.AvailableComponents(ViewType.LiveView));
        Assert.Equal(3, service.TotalComponents(ViewType.LiveView));
        Assert.Equal(new[] { live1, hidden }, service.GetComponents(1, 2, ViewType.LiveView));
    }
}
