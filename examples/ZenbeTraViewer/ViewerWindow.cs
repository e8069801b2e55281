using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Threading;
using Dahua.NetSDK;
using ReactiveUI;
using Splat;
using ZenbeTra.Controls;
using ZenbeTra.Controls.ExportRecording;
using ZenbeTra.Controls.Timeline;
using ZenbeTra.CustomWindow;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Analytics;
using ZenbeTra.Services.CallazoAccount;
using ZenbeTra.Services.Component;
using ZenbeTra.Services.Cryptography;
using ZenbeTra.Services.Device;
using ZenbeTra.Services.Dialogs;
using ZenbeTra.Services.GlobalSettings;
using ZenbeTra.Services.Information;
using ZenbeTra.Services.Message;
using ZenbeTra.Services.Navigation;
using ZenbeTra.Services.Storage;
using ZenbeTra.Services.Toast;
using ZenbeTra.Services.Tunneling;
using ZenbeTra.Services.User;

namespace ZenbeTraViewer;

/// <summary>
/// A 2×2 video grid (live "Door", playback of "Yard"; a tile's toolbar, menu and drag under PTZ go to
/// <see cref="GridHandler"/>), the PTZ pad sending to the device service, the IVS panel of the live tile,
/// the playback timeline seeking the played recording with the export range slider over that recording,
/// and buttons opening the three prompts.
/// The camera is the SDK stand-in on 127.0.0.1 (user admin, password secret).
/// </summary>
public class ViewerWindow : Window
{
    public static readonly DateTime RecordStart = DateTime.Today.AddHours(10);

    public StandInDevice Camera { get; } = new("SN-1", "admin", "secret", "Door", "Yard");
    public DeviceService Devices { get; }
    public ZenbeTra.Models.Device Device { get; }
    public PTZControl Ptz { get; } = new() { IsExpanded = true };
    public TimelineSlider Timeline { get; } = new() { Minimum = 0, Maximum = 3600, StartTime = RecordStart };
    public IVSControl Ivs { get; } = new() { IsExpanded = true };
    public ExportRecordingControl Export { get; } = new() { StartTime = RecordStart, Minimum = 0, Maximum = 3600, Zoom = 0, LowerSelectedValue = 600, UpperSelectedValue = 1200 };
    public VideoGrid Grid { get; }
    public List<VideoGridItem> Tiles { get; } = new();
    public Task Started { get; }

    private readonly TextBlock _answer = new() { Text = "-" };
    private readonly TextBlock _period = new() { Margin = new Thickness(8, 0) };
    private bool _held;
    private readonly DispatcherTimer _follow = new() { Interval = TimeSpan.FromMilliseconds(500) };

    public ViewerWindow()
    {
        Title = "ZenbeTra viewer";
        Width = 1000;
        Height = 820;
        Camera.Recordings.Add((1, RecordStart, RecordStart.AddHours(1)));
        Camera.PtzChannels.Add(0);

        // Services as a host builds them (README, ZenbeTra).
        var analytics = new AnalyticsService();
        var settings = new FileGlobalSettingsService(new CryptographyService());
        var storage = new SQLiteStorageService(new InformationService(), settings);
        var account = new CallazoAccountService(new HttpClient { BaseAddress = new Uri("http://127.0.0.1:9/") });
        var messages = new MessageService();
        var users = new UserService(storage, messages, new InformationService(), account, settings);
        var toasts = new ToastService(messages);
        var components = new ComponentService(toasts);
        Devices = new DeviceService(components, analytics, new TunnelingService(), toasts, users, messages);
        Locator.CurrentMutable.RegisterConstant<IAnalyticsService>(analytics);
        Locator.CurrentMutable.RegisterConstant<IUserService>(users);
        Locator.CurrentMutable.RegisterConstant<IDeviceService>(Devices);
        Locator.CurrentMutable.RegisterConstant<IMessageService>(messages);
        Locator.CurrentMutable.RegisterConstant<IGlobalSettingsService>(settings);
        Locator.CurrentMutable.RegisterConstant<IComponentService>(components);

        Device = new ZenbeTra.Models.Device
        {
            Id = Guid.NewGuid().ToString(), Serial = "SN-1", Name = "Hall", Address = "127.0.0.1",
            ServicePort = Camera.Port, UserName = "admin", Password = "secret"
        };
        Device.Channels = new ObservableCollection<Channel>(new[] { "Door", "Yard" }
            .Select((name, i) => new Channel { Id = i + 1, Name = name, Index = i, Device = Device }));

        Grid = new VideoGrid();
        Grid.SetLayout(VideoLayout.Grid2X2, ViewType.Live);
        Grid.Handler = new GridHandler(Devices, Grid);
        Tiles.AddRange(Grid.Items.Children.OfType<VideoGridItem>());
        foreach (var tile in Tiles)
            components.RegisterComponent(tile);

        // PTZ on the live channel; the pad's speed index is the step sent to the device.
        Ptz.StartPtzCommand = ReactiveCommand.Create<PTZCommand, Unit>(command =>
        {
            Devices.SendCommand(Device.Channels[0], command, 0, Math.Max(1, Ptz.SpeedSelectedIndex + 1));
            Console.WriteLine($"PTZ {command} sent");
            return Unit.Default;
        });
        // Set after the start command (which replaces it): letting go of a direction stops the move.
        Ptz.StopPtzCommand = ReactiveCommand.Create<PTZCommand, Unit>(command =>
        {
            Devices.StopCommand(Device.Channels[0], command);
            return Unit.Default;
        });
        // Letting go of the timeline's thumb, or of a press on its track, seeks the playback tile to the chosen time;
        // while it is held, the timeline does not follow the played time.
        var seek = ReactiveCommand.CreateFromTask<object>(async _ =>
        {
            var time = RecordStart.AddSeconds(Timeline.Value);
            await Devices.SetPlaybackTime(Tiles[1].CurrentConnection.SDKPort, time);
            _held = false;
            Console.WriteLine($"playback at {time:HH:mm:ss}");
        });
        // After a seek the device service hands the tile back to its host: the old stream's played time is no longer
        // followed, and the tile plays the new stream.
        Devices.DisconnectChannelAsync += (tile, _) => { ((VideoGridItem)tile).Stop(); return Task.CompletedTask; };
        Devices.ConnectRecordAsync += (tile, autoPlay) => { if (autoPlay) ((VideoGridItem)tile).Play(); return Task.CompletedTask; };
        var hold = ReactiveCommand.Create<object>(_ => { _held = true; });
        Timeline.ThumbDragCompletedCommand = Timeline.DecreaseButtonReleasedCommand = Timeline.IncreaseButtonReleasedCommand = seek;
        Timeline.DecreaseButtonPressedCommand = Timeline.IncreaseButtonPressedCommand = hold;
        // Once the playback plays, the timeline follows its played time.
        _follow.Tick += (_, _) =>
        {
            if (!_held && !Timeline.IsThumbDragging && Devices.GetPlayedTimeDateTime(Tiles[1].CurrentConnection.SDKPort) is { } played)
                Timeline.Value = (played - RecordStart).TotalSeconds;
        };

        // The IVS panel shows and sets the live tile's IVS layers; a change goes to the device service.
        foreach (var (property, path) in new[] { (IVSControl.IsIVSAlarmEventEnableProperty, "IsIVSAlarmEventEnable"),
                     (IVSControl.IsIVSMotionDetectionEnableProperty, "IsIVSMotionDetectionEnable"), (IVSControl.IsIVSRuleEnableProperty, "IsIVSRuleEnable") })
            Ivs.Bind(property, new Binding($"CurrentVisualization.{path}") { Source = Tiles[0], Mode = BindingMode.TwoWay });
        Ivs.IVSChangedCommand = ReactiveCommand.Create(() =>
        {
            Devices.SetIVS(Tiles[0]);
            Console.WriteLine($"IVS of Door: alarms {Ivs.IsIVSAlarmEventEnable}, motion {Ivs.IsIVSMotionDetectionEnable}, rules {Ivs.IsIVSRuleEnable}");
        });

        // The export range over the played recording; its period is shown beside it.
        Export.Component = Tiles[1];
        Export.GetObservable(ExportRecordingControl.StartTimeToStringProperty).CombineLatest(Export.GetObservable(ExportRecordingControl.EndTimeToStringProperty))
            .Subscribe(period => _period.Text = $"Export {period.First} – {period.Second}");

        var dialogs = new DialogService();
        var buttons = new StackPanel { Orientation = Avalonia.Layout.Orientation.Horizontal, Spacing = 8 };
        buttons.Children.Add(Prompt("Text…", async () => Show(await dialogs.PromptText(WindowLevel.Normal, MessageType.Info, "Name", "Name of the view"))));
        buttons.Children.Add(Prompt("Password…", async () =>
        {
            var (ok, password) = await dialogs.PromptPassword(WindowLevel.Normal, MessageType.Info, "Password", "Device password");
            Show((ok, ok ? new string('*', password.ToString().Length) : null));
        }));
        buttons.Children.Add(Prompt("Time…", async () => Show(await dialogs.OpenTimePicker(WindowLevel.Normal, MessageType.Info, "Time", "Play from", new TimeSpan(10, 30, 0), TimeSpan.Zero))));
        buttons.Children.Add(_answer);

        var side = new DockPanel { Width = 260 };
        DockPanel.SetDock(buttons, Dock.Bottom);
        DockPanel.SetDock(Ivs, Dock.Bottom);
        side.Children.Add(buttons);
        side.Children.Add(Ivs);
        side.Children.Add(Ptz);
        var export = new StackPanel { Children = { _period, Export } };
        var layout = new DockPanel();
        DockPanel.SetDock(side, Dock.Right);
        DockPanel.SetDock(Timeline, Dock.Bottom);
        DockPanel.SetDock(export, Dock.Bottom);
        layout.Children.Add(side);
        layout.Children.Add(Timeline);
        layout.Children.Add(export);
        layout.Children.Add(Grid);
        Content = layout;

        NavigationViewStack.Current.Add(this);
        Started = StartAsync();
        Closed += (_, _) => { _follow.Stop(); NavigationViewStack.Current.Remove(this); Camera.Dispose(); };
    }

    /// <summary>Logs in to the camera, plays "Door" live in the first tile and "Yard"'s recording in the second.</summary>
    private async Task StartAsync()
    {
        var login = await Devices.ConnectDevice(Device);
        Console.WriteLine($"login to {Device.Address}:{Device.ServicePort}: {login.IsSuccess}");
        if (!login.IsSuccess) return;
        Console.WriteLine($"live Door: {await Devices.PlayChannel(Device.Channels[0], Tiles[0], StreamType.Main)}");
        // The recording the playback tile shows (the timeline's track reads it).
        Tiles[1].CurrentRecord = new VideoRecord { Channel = Device.Channels[1], StartTime = RecordStart, EndTime = RecordStart.AddHours(1), CurrentTime = RecordStart };
        Console.WriteLine($"playback Yard: {await Devices.PlayChannelInterval(Device.Channels[1], Tiles[1], RecordStart, RecordStart.AddHours(1), null)}");
        _follow.Start();
    }

    private static Button Prompt(string text, Func<Task> open)
    {
        var button = new Button { Content = text };
        button.Click += async (_, _) => await open();
        return button;
    }

    private void Show<T>((bool Ok, T Value) answer)
    {
        _answer.Text = answer.Ok ? $"{answer.Value}" : "(cancelled)";
        Console.WriteLine($"prompt: {_answer.Text}");
    }
}
