using Microsoft.Extensions.DependencyInjection;
using Updater.Interfaces;
using Updater.Internal.Interfaces;

namespace Updater
{
    public static class UpdaterInfrastructure
    {
        /// <summary>
        /// The updater and its background check; one UpdaterManager serves both registrations.
        /// </summary>
        public static IServiceCollection AddUpdater(this IServiceCollection services)
        {
            return services
                .AddSingleton<UpdaterConfig>()
                .AddSingleton<IUpdaterConfig>(x => x.GetRequiredService<UpdaterConfig>())
                .AddSingleton<IAgentUpdaterConfig>(x => x.GetRequiredService<UpdaterConfig>())
                .AddSingleton<ITransport, HttpTransport>()
                .AddSingleton<INotificationsProvider, NotificationsProvider>()
                .AddSingleton<IUpdatePossibilityChecker, UpdatePossibilityChecker>()
                .AddSingleton<IUpdateExtractHandler, UpdateExtractHandler>()
                .AddSingleton<IUpdateFilesHandler, UpdateFilesHandler>()
                .AddSingleton<IUpdateDownloader, UpdateDownloader>()
                .AddSingleton<UpdaterManager>()
                .AddSingleton<IUpdaterManager>(x => x.GetRequiredService<UpdaterManager>())
                .AddHostedService(x => x.GetRequiredService<UpdaterManager>());
        }
    }
}
