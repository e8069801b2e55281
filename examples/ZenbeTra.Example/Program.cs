// One short example: the host's part of a camera viewer. It starts the stand-in camera on loopback,
// builds 030's services as a host does, logs in, and shows a window with a grid tile playing a channel, the PTZ control (its
// commands go to the device through DeviceService) and buttons opening the text, password and time
// prompts. `--smoke` presses "Up" once, prints what the device recorded and exits.
using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.ReactiveUI;
using Dahua.NetSDK;
using ReactiveUI;
using Splat;
using ZenbeTra.Controls;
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

namespace ZenbeTra.Example;

public class App : Application
{
    public static bool Smoke;

    public override void Initialize()
    {
        Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        Styles.Add(new StyleInclude(new Uri("avares://ZenbeTra.Example")) { Source = new Uri("avares://ZenbeTra.Controls/src/Control/PTZControl.axaml") });
        Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://ZenbeTra.Example")) { Source = new Uri("avares://ZenbeTra.Dialogs/src/Themes/Dialogs.axaml") });
        Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://ZenbeTra.Example")) { Source = new Uri("avares://ZenbeTra.Controls/src/Themes/Theme.axaml") });
    }

    public override void OnFrameworkInitializationCompleted()
    {
        var desktop = (IClassicDesktopStyleApplicationLifetime)ApplicationLifetime!;
        var camera = new StandInDevice("EX-1", "admin", "admin123", "Entrance", "Parking") { PtzChannels = { 0 } };
        var analytics = new AnalyticsService();
        Locator.CurrentMutable.RegisterConstant<IAnalyticsService>(analytics);
        var settings = new FileGlobalSettingsService(new CryptographyService());
        var users = new UserService(new SQLiteStorageService(new InformationService(), settings), new MessageService(),
            new InformationService(), new CallazoAccountService(new HttpClient()), settings);
        var toasts = new ToastService(new MessageService());
        var components = new ComponentService(toasts);
        var devices = new DeviceService(components, analytics, new TunnelingService(), toasts, users, new MessageService());
        Locator.CurrentMutable.RegisterConstant<IUserService>(users);
        Locator.CurrentMutable.RegisterConstant<IDeviceService>(devices);
        var tile = new VideoGridItem(0, ViewType.LiveView) { Height = 120 };
        components.RegisterComponent(tile);
        var dialogs = new DialogService();

        var device = new Device { Id = Guid.NewGuid().ToString(), Serial = "EX-1", Name = "Example", Address = "127.0.0.1",
            ServicePort = camera.Port, UserName = "admin", Password = "admin123" };
        device.Channels = new ObservableCollection<Channel>(camera.ChannelNames.Select((n, i) => new Channel { Id = i + 1, Name = n, Index = i, Device = device }));
        var status = new TextBlock { Text = "Logging in…" };

        var ptz = new PTZControl { IsExpanded = true, Width = 260, Height = 260 };
        ptz.StartPtzCommand = ReactiveCommand.Create<PTZCommand>(c => devices.SendCommand(device.Channels[0], c, 0, ptz.SpeedSelectedIndex + 1));
        ptz.StopPtzCommand = ReactiveCommand.Create<PTZCommand>(c => devices.StopCommand(device.Channels[0], c));

        Button Prompt(string caption, Func<Task<string>> open) => new Button
        {
            Content = caption,
            Command = ReactiveCommand.CreateFromTask(async () => status.Text = await open())
        };
        StackPanel buttons = null;
        var window = new Window
        {
            Title = "ZenbeTra example", Width = 480, Height = 560,
            Content = new StackPanel
            {
                Margin = new Thickness(12), Spacing = 8,
                Children =
                {
                    status, tile, ptz,
                    (buttons = new StackPanel
                    {
                        Orientation = Orientation.Horizontal, Spacing = 8,
                        Children =
                        {
                            Prompt("Name…", async () => (await dialogs.PromptText(WindowLevel.Normal, MessageType.Info, "Channel", "New name")).ToString()),
                            Prompt("Password…", async () => (await dialogs.PromptPassword(WindowLevel.Normal, MessageType.Info, "Device", "Password")).Item1 ? "password given" : "cancelled"),
                            Prompt("Time…", async () => (await dialogs.OpenTimePicker(WindowLevel.Normal, MessageType.Info, "Playback", "Start at", TimeSpan.FromHours(10), TimeSpan.Zero)).ToString())
                        }
                    })
                }
            }
        };
        NavigationViewStack.Current.Add(window);
        desktop.MainWindow = window;
        desktop.Exit += (_, _) => camera.Dispose();
        window.Opened += async (_, _) =>
        {
            var login = await devices.ConnectDevice(device);
            status.Text = login.IsSuccess ? $"Logged in to {device.Serial} ({device.Channels[0].Name})" : "Login failed: " + login.Message;
            var playing = login.IsSuccess && await devices.PlayChannel(device.Channels[0], tile, StreamType.Main);
            if (!Smoke) return;
            Console.WriteLine($"tile: {tile.CurrentConnection.Channel?.Name} on port {tile.CurrentConnection.SDKPort}, playing {playing}");
            ((System.Windows.Input.ICommand)ptz.StartPtzCommand).Execute(PTZCommand.Up);
            ((System.Windows.Input.ICommand)ptz.StopPtzCommand).Execute(PTZCommand.Up);
            Console.WriteLine(status.Text);
            Console.WriteLine("device recorded: " + string.Join(" | ", camera.Commands));
            foreach (var button in buttons.Children.OfType<Button>()) button.Command!.Execute(null);
            await Task.Delay(1000);
            Console.WriteLine("open: " + string.Join(", ", desktop.Windows.Select(w => w.GetType().Name)));
            desktop.Shutdown();
        };
        base.OnFrameworkInitializationCompleted();
    }
}

public static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        App.Smoke = args.Contains("--smoke");
        return AppBuilder.Configure<App>().UsePlatformDetect().UseReactiveUI().StartWithClassicDesktopLifetime(args);
    }
}
