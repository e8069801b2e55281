using Microsoft.Extensions.DependencyInjection;
using TA.OS.Abstractions.Interfaces.Configs;
using TA.OS.Abstractions.Interfaces.Services;
using TA.OS.Configs;
using TA.OS.Services;
using TA.OS.Services.Auth;
using TA.Services.Interfaces.Http;

namespace TA.OS;

/// <summary>
/// Инфраструктура взаимодействия с API Органов исполнительной власти
/// </summary>
public static class OSIntegrationInfrastructure
{
    /// <summary>
    /// Добавить в коллекцию сервисов все необходимое для работы с данной библиотекой
    /// </summary>
    /// <param name="services">Коллекция для регистрации</param>
    public static void Deploy(IServiceCollection services)
    {
        // Only the auth service is scoped; the retry strategy, config and stats adapter are
        // singletons, so they must not hold scoped dependencies directly and go through a scope
        // instead.
        services
            .AddSingleton<TA.OS.Abstractions.Interfaces.Services.IRetryOSApiOperation, TA.OS.Services.RetryOSApiOperation>()
            .AddSingleton<IOSIntegrationConfig, OSIntegrationConfig>()
            .AddScoped<IOSAuthService, OSAuthService>()
            .AddSingleton<IOrgStatDbAdapter, OrgStatDbAdapter>();
    }
}
