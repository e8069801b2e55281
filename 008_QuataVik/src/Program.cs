using Avalonia;
using ReactiveUI.Avalonia;

namespace QuataVik;

internal static class Program
{
    /// <summary>
    /// Starts the desktop app. Arguments pick the mode: none for the window, a <c>torterex:</c>
    /// link for a command, <c>--daemon</c> for the background agent.
    /// </summary>
    [STAThread]
    public static int Main(string[] args)
    {
        return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .UseReactiveUI(_ => { })
            .LogToTrace();
}
