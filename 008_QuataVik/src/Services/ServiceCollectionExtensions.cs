/*
 * Registers the application's service groups by chaining extension methods in a fixed order, then
 * returns the same collection so callers can keep chaining.
 */
using Microsoft.Extensions.DependencyInjection;

namespace QuataVik.Services;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddTorterexServices(this IServiceCollection services)
    {
        services
            .AddCoreServices()
            .AddStartupServices()
            .AddLegacyCoreServices()
            .AddLegacyApiServices()
            .AddLegacyFlowServices()
            .AddWatcherServices()
            .AddViewServices()
            .AddExternalServices();
        return services;
    }
}
