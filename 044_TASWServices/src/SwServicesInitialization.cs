/*
 * Registers this library's services in a dependency-injection container and exposes the startup
 * hook. AddSwServices covers the platform-neutral services plus a hosted stats sender.
 * AddWindowsSwServices and AddLinuxSwServices each bind the shortcut, system, certificate store
 * and crypto interfaces to that platform's implementations, and the Windows variant also adds a
 * hosted background service. AfterStartAction returns a delegate that runs the after-start check.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using TA.SW.Abstractions.Configurations;
using TA.SW.Abstractions.Services;
using TA.SW.Abstractions.Services.ActiveX;
using TA.SW.Abstractions.Services.AutoImport;
using TA.SW.Abstractions.Services.AutoSign;
using TA.SW.Abstractions.Services.Common;
using TA.SW.Abstractions.Services.CertificateManagement;
using TA.SW.Abstractions.Services.Proxy;
using TA.SW.Abstractions.Services.Shortcut;
using TA.SW.Abstractions.Services.Software.Adobe;
using TA.SW.Abstractions.Services.Software.Crypto;
using TA.SW.Abstractions.Services.Support;
using TA.SW.Abstractions.Services.System;
using TA.SW.Abstractions.Services.TrustedSites;
using TA.SW.Services.Configurations;
using TA.SW.Services.Impls;
using TA.SW.Services.Impls.ActiveX;
using TA.SW.Services.Impls.AutoImport;
using TA.SW.Services.Impls.AutoSign;
using TA.SW.Services.Impls.Common;
using TA.SW.Services.Impls.CertificateManagement;
using TA.SW.Services.Impls.Proxy;
using TA.SW.Services.Impls.Shortcuts;
using TA.SW.Services.Impls.Software.Adobe;
using TA.SW.Services.Impls.Software.Crypto;
using TA.SW.Services.Impls.Support;
using TA.SW.Services.Impls.System;
using TA.SW.Services.Impls.System.Base;
using TA.SW.Services.Impls.TrustedSites;

namespace TA.SW.Services;

public static class SwServicesInitialization
{
    /// <summary>
    /// Singletons here are shared for the container's lifetime, while the scoped services, such as
    /// the certificate-management service, resolve once per scope and must be requested inside one.
    /// </summary>
    public static IServiceCollection AddSwServices(this IServiceCollection services)
    {
        return services
            .AddSingleton<ISwConfiguration, SwConfiguration>()
            .AddSingleton<IRunSWAfterInit, RunSWAfterInit>()
            .AddSingleton<IFileDownloader, FileDownloader>()
            .AddSingleton<IIdSourceFileWorker, IdSourceFileWorker>()
            .AddSingleton<IAdobeService, AdobeService>()
            .AddSingleton<IActiveXService, ActiveXService>()
            .AddSingleton<ISwUrlProvider, SwUrlProvider>()
            .AddSingleton<ITrustedSitesService, TrustedSitesService>()
            .AddSingleton<ISwExplorer, SwExplorer>()
            .AddScoped<IAutoSignService, AutoSignService>()
            .AddScoped<IAutoImportService, AutoImportService>()
            .AddScoped<IProxyService, ProxyService>()
            .AddScoped<ICertificateManagementService, CertificateManagementService>()
            .AddHostedService<BackgroundService.InstallationStatsSenderBackground.InstallationStatsSender>();
    }
    
    /// <summary>
    /// Both platform methods register ISystemService and the other platform-bound interfaces, so if
    /// both were called, the later registration is the one a single-service lookup returns.
    /// </summary>
    public static IServiceCollection AddWindowsSwServices(this IServiceCollection services)
    {
        return services
            .AddSingleton<IShortcutService, WindowsShortcutService>()
            .AddSingleton<ISystemService, WindowsSystemService>()
            .AddScoped<ICertificateStore, WindowsCertStore>()
            .AddScoped<ICryptoService, WindowsCryptoService>()
            .AddHostedService<BackgroundService.NotifyAboutUpdateTokenBackground.NotifyAboutUpdateTokenBackground>();
    }
    
    /// <summary>
    /// Unlike the Windows variant, this registers no hosted service.
    /// </summary>
    public static IServiceCollection AddLinuxSwServices(this IServiceCollection services)
    {
        return services
            .AddSingleton<IShortcutService, LinuxShortcutService>()
            .AddSingleton<ISystemService, LinuxSystemService>()
            .AddScoped<ICertificateStore, LinuxCertStore>()
            .AddScoped<ICryptoService, LinuxCryptoService>();
    }
    
    public static Action AfterStartAction(this IServiceProvider serviceProvider)
    {
        // Resolved when the action is built, so a missing registration fails here rather than when
        // the action runs, and the returned delegate reuses that one singleton.
        var runSWAfterInit = serviceProvider.GetRequiredService<IRunSWAfterInit>();
        return () => runSWAfterInit.Run();
    }
}
