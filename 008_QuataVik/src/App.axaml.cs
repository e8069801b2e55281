using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Infrastructure.Windows;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.Services.Startup;

namespace QuataVik;

public partial class App : Application
{
    private readonly CancellationTokenSource _lifetimeCts = new();

    /// <summary>The running application, or null before Avalonia started it.</summary>
    public static new App? Current => Application.Current as App;

    /// <summary>The app's service provider, built from <see cref="ServiceCollectionExtensions.AddTorterexServices"/>.</summary>
    public IServiceProvider Services { get; private set; } = default!;

    /// <summary>True when the app was started in daemon mode (<c>--daemon</c>).</summary>
    public bool IsDaemon { get; private set; }

    /// <summary>The task of the startup sequence, once it started.</summary>
    internal Task? StartupTask { get; private set; }

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        BuildServices();
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.Exit += (_, _) => _lifetimeCts.Cancel();
            // One instance runs: a second start hands its arguments (a link) to it and ends.
            var instance = SingleInstanceWindows.InitializeCore(
                desktop.Args ?? [],
                Services.GetRequiredService<IAppLifecycleCoordinator>(),
                FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger()),
                _lifetimeCts.Token,
                () => Services.GetRequiredService<IAppSettings>().GetLocal().RunAsDaemon);
            if (instance == SingleInstanceOutcome.ForwardedToPrimary)
            {
                Avalonia.Threading.Dispatcher.UIThread.Post(() => desktop.Shutdown());
                return;
            }

            StartupTask = StartAsync(desktop.Args ?? [], _lifetimeCts.Token);
            // Links a second start parked while this instance did not answer run once it started.
            StartupTask.ContinueWith(_ => SingleInstanceWindows.DrainPendingInvocations(), TaskContinuationOptions.OnlyOnRanToCompletion);
            StartupTask.ContinueWith(
                task => NLog.LogManager.GetCurrentClassLogger().Error(task.Exception, "Startup failed."),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Runs the startup sequence for the command line: the mode it names (a window, a
    /// <c>torterex:</c> link, the daemon) through the lifecycle and startup coordinators.
    /// </summary>
    internal async Task StartAsync(string[] args, CancellationToken token)
    {
        var startup = Services.GetRequiredService<IAppLifecycleCoordinator>().RunStartupAsync(args, token);
        // "--automation <command>" runs once the startup finished (it never throws).
        _ = Services.GetRequiredService<IAutomationHookService>().RunIfRequestedAsync(args, startup, token);
        await startup;
        // The startup records a daemon start in the settings; the mode is not resolved a second
        // time here, because resolving consumes a pending daemon restart hint.
        IsDaemon = Services.GetRequiredService<IAppSettings>().GetLocal().RunAsDaemon;
    }

    /// <summary>A fresh service provider with the local settings loaded.</summary>
    internal void BuildServices()
    {
        // The device links read and write code page 1250, which .NET serves only through this provider.
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        var services = new ServiceCollection();
        services.AddTorterexServices();
        Services = services.BuildServiceProvider();
        LoadLocalSettings(Services.GetRequiredService<IAppConfig>());
    }

    /// <summary>
    /// Copies the local settings into the app configuration: appsettings.json beside the program,
    /// then environment variables "QUATAVIK_Local__Ui__Show__Startup=true" style, which win.
    /// </summary>
    internal static void LoadLocalSettings(IAppConfig appConfig)
    {
        var configuration = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile("appsettings.json", optional: true)
            .AddEnvironmentVariables("QUATAVIK_")
            .Build();
        foreach (var (key, value) in configuration.AsEnumerable())
        {
            if (value is null)
            {
                continue;
            }

            // Flags, numbers and ids are stored typed, the way the app sets them itself.
            if (bool.TryParse(value, out var flag))
            {
                appConfig.Set(key, flag);
            }
            else if (long.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var number))
            {
                appConfig.Set(key, number);
            }
            else if (Guid.TryParse(value, out var id))
            {
                appConfig.Set(key, id);
            }
            else
            {
                appConfig.Set(key, value);
            }
        }
    }

    /// <summary>
    /// The view for a view model: the type named like the view model with "View" for "ViewModel",
    /// built by the view factory, with the view model as its data context. Null when there is no
    /// such view.
    /// </summary>
    public Control? CreateViewFor(object viewModel)
    {
        var name = viewModel.GetType().FullName!.Replace("ViewModel", "View", StringComparison.Ordinal);
        var type = typeof(App).Assembly.GetType(name);
        if (type is null || !typeof(Control).IsAssignableFrom(type))
        {
            return null;
        }

        var view = Services.GetRequiredService<IViewFactory>().Create(type);
        view.DataContext = viewModel;
        return view;
    }
}
