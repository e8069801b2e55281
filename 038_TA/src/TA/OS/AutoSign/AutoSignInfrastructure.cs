/*
 * Registers the auto-sign services with the dependency injection container and adds a hosted
 * background service. Six of the registrations are singletons and one is scoped.
 */
using Microsoft.Extensions.DependencyInjection;
using TA.OS.AutoSign.Abstractions.Config;
using TA.OS.AutoSign.Abstractions.Services;
using TA.OS.AutoSign.Abstractions.Services.DB;
using TA.OS.AutoSign.Abstractions.Services.Notification;
using TA.OS.AutoSign.Abstractions.Services.Support;
using TA.OS.AutoSign.BackgroundServices;
using TA.OS.AutoSign.Config;
using TA.OS.AutoSign.Services;
using TA.OS.AutoSign.Services.DB;
using TA.OS.AutoSign.Services.Notification;
using TA.OS.AutoSign.Services.Support;

namespace TA.OS.AutoSign
{
    public static class AutoSignInfrastructure
    {
        public static void Deploy(IServiceCollection services)
        {
            services.AddSingleton<IAutoSignNotificationProvider, AutoSignNotificationProvider>();
            services.AddSingleton<IDBDataConverter, DBDataConverter>();
            services.AddSingleton<IAutoSignConfig, AutoSignConfig>();
            services.AddSingleton<IAutoSign, Services.AutoSign>();
            services.AddSingleton<ICryptoProLicenseChecker, CryptoProLicenseChecker>();
            services.AddSingleton<IAutoSignOperator, AutoSignOperator>();
            // This is the only scoped registration, so the singletons cannot take it in their
            // constructors. AutoSign reaches it through MakeScopeOperation instead.
            services.AddScoped<IAutoSignDbAdapter, AutoSignDbAdapter>();
            services.AddHostedService<AutoSignBackgroundService>();
        }
    }
}
