/*
 * Wires the auto-import agent into a Microsoft dependency-injection container. Deploy registers
 * the core services as singletons and then chains private extension methods that add the sync,
 * hosted-service, folder-watcher, queue and database registrations. Each helper returns the same
 * collection, so the calls form one fluent chain. Only the database adapter is registered as
 * scoped. The others share one instance for the life of the container.
 */
namespace TA.OS.AutoImport.Di
{
  using AuthorizationService;
  using BackgroundServices;
  using Microsoft.Extensions.DependencyInjection;
  using OS.AutoImport.Abstractions.Models.Parameters;
  using TA.OS.AutoImport.Abstractions.Interfaces;
  using TA.OS.AutoImport.Abstractions.Interfaces.Api;
  using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
  using TA.OS.AutoImport.Abstractions.Interfaces.Db;
  using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;
  using TA.OS.AutoImport.Abstractions.Interfaces.Notifications;
  using TA.OS.AutoImport.Abstractions.Interfaces.Sync;
  using TA.OS.AutoImport.Abstractions.Interfaces.Watcher;
  using TA.OS.AutoImport.Api;
  using TA.OS.AutoImport.Configs;
  using TA.OS.AutoImport.DB;
  using TA.OS.AutoImport.ImportParamsAdapter;
  using TA.OS.AutoImport.Notification;
  using TA.OS.AutoImport.Queue;
  using TA.OS.AutoImport.Sync;
  using TA.OS.AutoImport.Watchers;
  using TA.Services.Interfaces.Queue;
  using TA.Services.Queue;

  /// <summary>
  /// Класс инфраструктуры, необходимой для агента авто-импорта.
  /// </summary>
  public static class OSAutoImportInfrastructure
  {
    /// <summary>
    /// Метод добавления инфраструктуры.
    /// </summary>
    /// <param name="services">Коллекция сервисов.</param>
    public static void Deploy(IServiceCollection services)
    {
      // Every service here is a singleton. Its constructor dependencies must therefore be
      // singletons too, or be obtained through a scope, such as the scoped IAutoImportDbAdapter.
      services
        .AddSingleton<IOSAutoImportConfig, OSAutoImportConfig>()
        .AddSingleton<IOSApiWorker, OSApiWorker>()
        .AddSingleton<IOSImportParamsAdapter, OSImportParamsAdapter>()
        .AddSingleton<IOSImportHandler, OSImportHandler>()
        .AddSingleton<IOldErrorFileHandler, OldErrorFileHandler>()
        .AddSingleton<IDirectoryPreparer, DirectoryPreparer>()
        .AddSingleton<IAutoImportStarter, AutoImportStarter>()
        .AddSingleton<IAutoImport, AutoImport>()
        .AddSingleton<INotificationsHandler, NotificationsHandler>()
        .DeployAuthServiceClient()
        .AddSyncService()
        .AddHostedService()
        .AddFolderWatchers()
        .AddQueueHandlers()
        .AddDbAdapter();
    }


    /// <summary>
    /// Adds the three singletons that track import file status, manage import files and operate
    /// their buffer.
    /// </summary>
    private static IServiceCollection AddSyncService(this IServiceCollection serviceCollection)
    {
      return serviceCollection
        .AddSingleton<IImportFileStatusHandler, ImportFileStatusHandler>()
        .AddSingleton<IImportFilesManager, ImportFilesManager>()
        .AddSingleton<IImportFileManagerBufferOperator, ImportFileManagerBufferOperator>();
    }

    /// <summary>
    /// Registers two background services, AutoImportCommon and CheckOldFiles, which the host starts
    /// and stops with the application.
    /// </summary>
    private static IServiceCollection AddHostedService(this IServiceCollection serviceCollection)
    {
      return serviceCollection
        .AddHostedService<AutoImportCommon>()
        .AddHostedService<CheckOldFiles>();
    }

    /// <summary>
    /// Two implementations are registered for IFolderWatcherFactory. Resolving
    /// IEnumerable&lt;IFolderWatcherFactory&gt; yields both, in registration order. Resolving a
    /// single IFolderWatcherFactory yields the last one, IterativeFolderWatcherFactory.
    /// </summary>
    private static IServiceCollection AddFolderWatchers(this IServiceCollection services)
    {
      return services
        .AddSingleton<IFolderWatchersHandler, FolderWatchersHandler>()
        .AddSingleton<IFolderWatcherFactory, FsFolderWatcherFactory>()
        .AddSingleton<IFolderWatcherFactory, IterativeFolderWatcherFactory>();
    }

    /// <summary>
    /// Each QueueHandler is built by ActivatorUtilities, which fills its constructor from the
    /// container and takes the queue name constant as the extra argument.
    /// IQueueHandler&lt;ImportDraftParams&gt; is registered twice, under the ImportDraft and
    /// CheckImportDraftStatus names. Asking for IEnumerable gives both, while a single resolve
    /// gives the CheckImportDraftStatus one.
    /// </summary>
    private static IServiceCollection AddQueueHandlers(this IServiceCollection services)
    {
      return services
        .AddSingleton<IAutoImportQueueHandler, AutoImportQueueHandler>()
        .AddSingleton<IAutoImportQueueAdapter, AutoImportQueueAdapter>()
        .AddSingleton<IQueueHandler<OSFileParams>>(x =>
          ActivatorUtilities.CreateInstance<QueueHandler<OSFileParams>>(x,
            Abstractions.Const.QueueHandlersNames.Upload))
        .AddSingleton<IQueueHandler<ImportDraftParams>>(x =>
          ActivatorUtilities.CreateInstance<QueueHandler<ImportDraftParams>>(x,
            Abstractions.Const.QueueHandlersNames.ImportDraft))
        .AddSingleton<IQueueHandler<ImportDraftParams>>(x =>
          ActivatorUtilities.CreateInstance<QueueHandler<ImportDraftParams>>(x,
            Abstractions.Const.QueueHandlersNames.CheckImportDraftStatus));
    }

    /// <summary>
    /// Scoped, so each DI scope gets its own AutoImportDbAdapter.
    /// </summary>
    private static IServiceCollection AddDbAdapter(this IServiceCollection services)
    {
      return services.AddScoped<IAutoImportDbAdapter, AutoImportDbAdapter>();
    }
  }
}
