/*
 * Registers the legacy API layer in the dependency injection container. It covers the per-domain
 * API clients, the services built over them, and the shared helpers for request content, routing,
 * HTTP clients, retry, error mapping and authorization headers. Every registration is a singleton,
 * so each type gets one instance per service provider, and any state it holds is shared by all
 * consumers.
 */
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy.ApiClients;
using QuataVik.Services.Legacy.Domain;
using QuataVik.Services.Legacy.Protocol;
using QuataVik.Services.Legacy.Transport;

namespace QuataVik.Services;

internal static class LegacyApiRegistration
{
    /// <summary>
    /// Returns the same collection so the call can be chained with the other Add...Services
    /// extensions. If another registration for one of these interfaces is added later, resolving a
    /// single instance yields the last one added.
    /// </summary>
    internal static IServiceCollection AddLegacyApiServices(this IServiceCollection services)
    {
        services.AddSingleton<ILegacyAuthApiClient, LegacyAuthApiClient>();
        services.AddSingleton<ILegacyPaymentApiClient, LegacyPaymentApiClient>();
        services.AddSingleton<ILegacySignApiClient, LegacySignApiClient>();
        services.AddSingleton<ILegacyPrescriptionApiClient, LegacyPrescriptionApiClient>();
        services.AddSingleton<ILegacyEpoukazApiClient, LegacyEpoukazApiClient>();
        services.AddSingleton<ILegacyCsszApiClient, LegacyCsszApiClient>();
        services.AddSingleton<ILegacyPosApiClient, LegacyPosApiClient>();

        services.AddSingleton<ILegacyPaymentApiService, LegacyPaymentApiService>();
        // Registered only under its concrete type, so consumers must request
        // LegacyPaymentProtocolService itself; no interface maps to it here.
        services.AddSingleton<LegacyPaymentProtocolService>();
        services.AddSingleton<ILegacyPosApiService, LegacyPosApiService>();
        services.AddSingleton<ILegacyCsszApiService, LegacyCsszApiService>();
        services.AddSingleton<ILegacyPrescriptionApiService, LegacyPrescriptionApiService>();
        services.AddSingleton<ILegacyEpoukazApiService, LegacyEpoukazApiService>();
        services.AddSingleton<ILegacySignApiService, LegacySignApiService>();

        services.AddSingleton<ILegacyApiRequestContentFactory, LegacyApiRequestContentFactory>();
        services.AddSingleton<ILegacyApiRouteResolver, LegacyApiRouteResolver>();
        services.AddSingleton<ILegacyHttpClientFactory, LegacyHttpClientFactory>();
        services.AddSingleton<ILegacyApiRetryPolicy, LegacyApiRetryPolicy>();
        services.AddSingleton<ILegacyApiErrorMapper, LegacyApiErrorMapper>();
        services.AddSingleton<ILegacyAuthorizationHeaderApplier, LegacyAuthorizationHeaderApplier>();

        return services;
    }
}
