/*
 * Registers the application's services, view models and windows with the dependency injection
 * container, so one startup call wires configuration, diagnostics, updating, API clients,
 * discovery and UI factories. Nearly all are singletons, with one instance shared for the
 * container's lifetime. Only the pairing-rules and external-data-profile windows and their view
 * models are transient.
 */
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Infrastructure.Networking;
using QuataVik.Infrastructure.Platform;
using QuataVik.Infrastructure.PlatformServices;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Api;
using QuataVik.Services.Configuration;
using QuataVik.Services.Diagnostics;
using QuataVik.Services.Discovery;
using QuataVik.Services.Profiles;
using QuataVik.Services.Runtime;
using QuataVik.Services.Settings;
using QuataVik.Services.UI;
using QuataVik.Services.Update;
using QuataVik.ViewModels;
using QuataVik.Views;

namespace QuataVik.Services;

internal static class CoreRegistration
{
    /// <summary>
    /// Extension method that returns the same collection so further registrations can be chained.
    /// </summary>
    internal static IServiceCollection AddCoreServices(this IServiceCollection services)
    {
        // The system clock is registered as a ready instance, so every service that takes a
        // TimeProvider gets the same one.
        services.AddSingleton(TimeProvider.System);
        services.AddSingleton<IAppConfig, AppConfigService>();
        services.AddSingleton<IAppSettings, AppSettings>();
        services.AddSingleton<IS3ConnectionProfileResolver, S3ConnectionProfileResolver>();
        services.AddSingleton<IS3StorageProviderSelectionResolver, S3StorageProviderSelectionResolver>();
        services.AddSingleton<IAppDiagnostics, AppDiagnosticsService>();
        services.AddSingleton<CurrentConfigurationSnapshotService>();
        services.AddSingleton<IActivePropojkaRequestCoordinator,
            ActivePropojkaRequestCoordinator>();
        services.AddSingleton<IUiVisibilityService, UiVisibilityService>();
        services.AddSingleton<IMainWindowModeController, MainWindowModeController>();
        services.AddSingleton<IUpdaterService, UpdaterService>();
        services.AddSingleton<IQuitService, QuitService>();

        services.AddSingleton<IViewModelFactory, ViewModelFactory>();
        services.AddSingleton<IViewFactory, ViewFactory>();
        services.AddSingleton<IHttpClientProvider, HttpClientProvider>();
        services.AddSingleton<IRegistryStore, RegistryStore>();
        services.AddSingleton<IUpdateFeedSettings, UpdateFeedSettingsService>();
        services.AddSingleton<IDeviceCertificateService, DeviceCertificateService>();
        services.AddSingleton<IProcessRunner, ProcessRunner>();
        // Updater is registered by its concrete type, separately from the IUpdaterService
        // interface.
        services.AddSingleton<Updater>();
        services.AddSingleton<IApiCoreHelper, ApiCoreHelper>();
        services.AddSingleton<ICredentialAuthApiClient, CredentialAuthApiClient>();
        services.AddSingleton<IAuditSnapshotPublisher, AuditSnapshotPublisher>();
        services.AddSingleton<TerminalScriptsService>();
        // Transient: each resolution builds a new window or view model, so a closed window is
        // never handed out again.
        services.AddTransient<PairingRulesViewModel>();
        services.AddTransient<PairingRulesWindow>();
        services.AddTransient<ExternalDataProfileViewModel>();
        services.AddTransient<ExternalDataProfileWindow>();
        services.AddSingleton<IMachineLocationSource, MachineLocationSource>();

        // Модуль discovery: резолверы профилей, зонд наличия локального пути
        // и фасады работы с Romexis/RVG.
        services.AddSingleton<IProfileFolderResolver, ProfileFolderResolver>();
        // Discovery services are singletons as well, so one instance of each resolver, probe and
        // store serves the whole process.
        services.AddSingleton<ILocalFolderStatusProbe, LocalFolderStatusProbe>();
        services.AddSingleton<RvgVendorCatalog>();
        services.AddSingleton<IRomexisDataRootResolver, RomexisDataRootResolver>();
        services.AddSingleton<IRomexisSqlClient, RomexisSqlClient>();
        services.AddSingleton<IRvgDataFolderLocator, RvgDataFolderLocator>();
        services.AddSingleton<IContentTreeProbe, ContentTreeProbe>();
        services.AddSingleton<ILocalProfileStore, LocalProfileStore>();
        services.AddSingleton<IFileDialogService, FileDialogService>();

        return services;
    }
}
