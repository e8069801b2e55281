/*
 * Registers the adapter's services in the dependency-injection container. Settings, logging and
 * initialisation are singletons, built once and shared by every scope. The certificate, token,
 * decryption and callback services are scoped, so each scope gets fresh instances, while the
 * singleton settings they depend on are read from configuration only once.
 */
using Microsoft.Extensions.DependencyInjection;
using TA.IxdeTro.Abstractions;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter.CertOperations;
using TA.IxdeTro.Integration.Initialization;
using TA.IxdeTro.Integration.Model;
using TA.IxdeTro.Integration.Services.Adapters;
using TA.IxdeTro.Integration.Services.Adapters.CertOperations;
using IxdeTro.Interface.Base;

namespace TA.IxdeTro.Integration
{
    public static class IxdeTroIntegrationInfrastructure
    {
        public static void Deploy(IServiceCollection services)
        {
            services.AddSingleton<ICrossCryptoSettings, CrossCryptoSettings>();
            // As a singleton, this settings object reads configuration once, so later changes to
            // the section are not picked up.
            services.AddSingleton<IIxdeTroAdapterSettings, IxdeTroAdapterSettings>();
                
            services.AddSingleton<ICryptoLoggerAdapter, CryptoLoggerAdapter>();
            services.AddSingleton<ICrossCryptoInit, CrossCryptoInitialize>();
                
            // CertConverter depends on this validator, and both are scoped, so they share one
            // instance within a scope.
            services.AddScoped<ICertValidator, CertValidator>();
            services.AddScoped<ICertConverter, CertConverter>();
            services.AddScoped<ICertSearcher, CertSearcher>();
            services.AddScoped<ITokenFunctions, TokenFunctions>();
            services.AddScoped<IPkcs7DecryptAdapter, Pkcs7DecryptAdapter>();

            services.AddScoped<ICrossCryptoCallback, CrossCryptoCallback>();
        }
    }
}
