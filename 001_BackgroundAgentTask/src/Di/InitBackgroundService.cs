using BackgroundAgentTask.Interfaces.OldVersionsCleanerBackground;
using BackgroundAgentTask.LinuxFileOwnerChangerBackground;
using BackgroundAgentTask.MasterAgentBackground;
using BackgroundAgentTask.OldVersionsCleanerBackground;
using Helpers.UnixTerminal;
using Microsoft.Extensions.DependencyInjection;

namespace BackgroundAgentTask.Di
{
    public static class InitBackgroundService
    {
        /// <summary>
        /// Регистрация сервиса пингования мастера
        /// </summary>
        public static IServiceCollection AddMasterPingBackgroundServices(this IServiceCollection serviceCollection)
        {
            return serviceCollection.AddHostedService<PingMasterAgentService>();
        }


        /// <summary>
        /// Регистрация сервиса, который меняет владельца для файлов логов
        /// </summary>
        public static void AddFileOwnerChangerBackgroundService(this IServiceCollection serviceCollection)
        {
            // Сервис необходим, только если ТА запущен от рута
            // Иначе он будет работать от имени другого пользователя
            // и не сможет при этом поменять никакие настройки
            if (!GlobalDataProvider.IsAgentRunningAsRoot())
            {
                return;
            }

            // The config is only needed by this service, so it is registered only together with
            // it.
            serviceCollection.AddSingleton<FileOwnerChangerConfig>();
            serviceCollection.AddHostedService<LinuxFileOwnerChangerService>();
        }

        /// <summary>
        /// Подключить фоновый сервис, который удаляет старые версии Такском-Агент,
        /// которые оставили за собой обновления
        /// </summary>
        public static IServiceCollection AddOldVersionsCleanerBackgroundService(this IServiceCollection services)
        {
            // The cleaner and its config are singletons, so the single run uses one shared
            // instance.
            return services
                .AddHostedService<OldVersionsCleanerService>()
                .AddSingleton<IOldVersionsCleaner, OldVersionsCleaner>()
                .AddSingleton<IOldVersionsCleanerConfig, OldVersionsCleanerConfig>();
        }
    }
}
