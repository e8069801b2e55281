using Avalonia;
using NLog;
using QuataVik.Infrastructure.Runtime;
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
        ConfigureLogging();
        return BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .UseReactiveUI(_ => { })
            .LogToTrace();

    /// <summary>Info and above go to logs/quatavik.log in the app data folder, and to the console.</summary>
    private static void ConfigureLogging()
    {
        var logFile = Path.Combine(AppPathResolver.GetAppDataRoot(), "logs", "quatavik.log");
        LogManager.Setup().LoadConfiguration(builder =>
        {
            builder.ForLogger().FilterMinLevel(NLog.LogLevel.Info).WriteToFile(logFile);
            builder.ForLogger().FilterMinLevel(NLog.LogLevel.Info).WriteToConsole();
        });
    }
}
