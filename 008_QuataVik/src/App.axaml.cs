using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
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
        var services = new ServiceCollection();
        services.AddTorterexServices();
        Services = services.BuildServiceProvider();

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var args = desktop.Args ?? [];
            IsDaemon = Services.GetRequiredService<IAppModeResolver>()
                .Resolve(new StartupRequest(args, ActivationSource.Startup)) == AppMode.Daemon;
            desktop.Exit += (_, _) => _lifetimeCts.Cancel();
            var lifecycle = Services.GetRequiredService<IAppLifecycleCoordinator>();
            StartupTask = lifecycle.RunStartupAsync(args, _lifetimeCts.Token);
        }

        base.OnFrameworkInitializationCompleted();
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
