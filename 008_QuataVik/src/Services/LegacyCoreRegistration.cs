/*
 * Registers the core legacy services: the bridge, session and auth bootstrap, options, the
 * scheduler, Windows, registry and INI interop, runtime state, and the dependency bundles for the
 * main form. Lifetimes are mixed, so whether an object is shared depends on each line's Add call.
 */
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Infrastructure.PlatformServices;
using QuataVik.Legacy;
using QuataVik.NewExtLogic;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy;
using QuataVik.Services.Session;
using QuataVik.Services.Runtime;

namespace QuataVik.Services;

internal static class LegacyCoreRegistration
{
    internal static IServiceCollection AddLegacyCoreServices(this IServiceCollection services)
    {
        services.AddSingleton<ILegacyBridge, LegacyBridge>();
        services.AddSingleton<IAuthBootstrapService, AuthBootstrapService>();
        services.AddSingleton<ISessionStateService, SessionStateService>();
        services.AddSingleton<IS3SessionRepairService, S3SessionRepairService>();
        services.AddSingleton<ILegacyOptions, LegacyOptions>();
        // Transient, so every resolution creates a new instance. A singleton that takes it in its
        // constructor still keeps that one instance for the provider's lifetime.
        services.AddTransient<ILegacySessionRuntimeState, LegacySessionRuntimeState>();
        services.AddSingleton<ILegacyScheduler, LegacyScheduler>();

        // This concrete registration owns the single adapter instance. The two interface
        // registrations below resolve it through factories, so both interfaces return this same
        // object rather than two separate adapters.
        services.AddSingleton<LegacyExFuncAdapter>();
        services.AddSingleton<ILegacyExFuncAdapter>(sp => sp.GetRequiredService<LegacyExFuncAdapter>());
        services.AddSingleton<ILegacyLocalizationService>(sp => sp.GetRequiredService<LegacyExFuncAdapter>());

        services.AddSingleton<ILegacyDeviceBootstrapService, LegacyDeviceBootstrapService>();

        services.AddSingleton<GetCurrentConfigurationService>();

        services.AddSingleton<ILegacyWindowInterop, LegacyWindowInterop>();
        services.AddSingleton<ILegacyRegistryReader, LegacyRegistryReader>();
        services.AddSingleton<ILegacyIniFileInterop, LegacyIniFileInterop>();
        services.AddSingleton<ILegacyRuntimeState, LegacyRuntimeState>();
        services.AddSingleton<ILegacyDeviceExecutionPreparationService, LegacyDeviceExecutionPreparationService>();

        // The core, API and flow bundles are transient and built anew on each resolution. The
        // transport bundle below is a singleton shared by every consumer.
        services.AddTransient<MainFormCoreDependencies>();
        services.AddTransient<MainFormApiDependencies>();
        services.AddTransient<MainFormFlowDependencies>();
        services.AddSingleton<MainFormTransportDependencies>();
        services.AddSingleton<ILegacyMainFormObjectFactory, LegacyMainFormObjectFactory>();
        services.AddTransient<MainFormDependencies>();

        return services;
    }
}
