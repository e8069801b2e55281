/*
 * Registers view models, views and windows in the dependency-injection container, together with
 * the object storage services. Most views and view models are transient, so every resolution
 * builds a fresh instance. MainViewModel and the storage services are singletons shared by every
 * consumer.
 */
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Storage.Abstractions;
using QuataVik.Services.Storage.Providers.MinioLegacy;
using QuataVik.ViewModels;
using QuataVik.Views;
using QuataVik.Services.UI;
using QuataVik.Legacy;

namespace QuataVik.Services;

internal static class ViewRegistration
{
    internal static IServiceCollection AddViewServices(this IServiceCollection services)
    {
        // The only singleton view model, so each view that injects it receives the same instance.
        services.AddSingleton<MainViewModel>();
        services.AddTransient<LegendPanelViewModel>();
        services.AddTransient<LogViewModel>();
        services.AddTransient<CertificateSelectViewModel>();
        services.AddTransient<S3BrowserViewModel>();
        // The setup wizard's steps run on these services (without them each step reports it is not wired).
        services.AddTransient(sp => new PropojkaSetupWizardServices(
            sp.GetRequiredService<IAppSettings>(),
            sp.GetRequiredService<IProfileFolderResolver>(),
            sp.GetRequiredService<IApiCoreHelper>(),
            sp.GetRequiredService<IDeviceCertificateService>(),
            new PropojkaSetupStorageRunner(ActivatorUtilities.CreateInstance<Setup.PropojkaSetupStorageAction>(sp)),
            sp.GetRequiredService<IWatcherManager>(),
            new PropojkaSetupDeviceBootstrap(sp.GetRequiredService<ILegacyDeviceBootstrapService>())));
        // Built explicitly from two container services instead of letting the container pick a
        // constructor. Because it is transient, each resolution creates a new window.
        services.AddTransient<MainWindow>(sp => new MainWindow(
            sp.GetRequiredService<IMainWindowModeController>(),
            sp.GetRequiredService<MainFormDependencies>()));
        services.AddTransient<DaemonView>();
        services.AddTransient<DaemonContentHost>();
        services.AddTransient<TestFunctionsView>();
        services.AddTransient<S3BrowserView>();
        services.AddTransient<WatchersView>();
        services.AddTransient<WatchersWindow>();
        services.AddTransient<S3BrowserWindow>();
        return services;
    }

    /// <summary>
    /// Storage registrations, chained like AddViewServices.
    /// </summary>
    internal static IServiceCollection AddExternalServices(this IServiceCollection services)
    {
        services.AddSingleton<MinIOS3.MinioService>();
        services.AddSingleton<IObjectStorageProviderFactory, MinioLegacyStorageProviderFactory>();
        // The provider is chosen once: the factory runs on first request, and the singleton it
        // returns is reused afterwards. A later change in what ResolveDataProviderKind returns
        // does not replace that instance.
        services.AddSingleton<IObjectStorageProvider>(providerServices =>
            providerServices.GetRequiredService<IObjectStorageProviderFactory>()
                .Create(providerServices.GetRequiredService<IS3StorageProviderSelectionResolver>().ResolveDataProviderKind()));

        return services;
    }
}
