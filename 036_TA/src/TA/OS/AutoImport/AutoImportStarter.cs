/*
 * Runs the service: the constructor sets up the proxy for the authorization service client, and
 * StartAutoImport brings the parts up in a fixed order and then waits until cancellation. When
 * enabled in config, it starts the queue handler, initializes the watchers handler with the
 * cancellation token, and starts import for all organizations from the database. Any exception
 * during startup or waiting is logged, and the method returns instead of rethrowing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TA.OS.AutoImport.Abstractions.Interfaces;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
using TA.OS.AutoImport.Abstractions.Interfaces.Watcher;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using AuthorizationService.Abstractions.Client;
using TA.Services.Interfaces.Proxy;

namespace TA.OS.AutoImport;

/// <inheritdoc/>
public class AutoImportStarter : IAutoImportStarter
{
    /// <inheritdoc cref="IOSAutoImportConfig"/>
    private readonly IOSAutoImportConfig _config;
    /// <inheritdoc cref="IFolderWatchersHandler"/>
    private readonly IFolderWatchersHandler _fwHandler;
    /// <inheritdoc cref="IAutoImportQueueHandler"/>
    private readonly IAutoImportQueueHandler _autoImportQueueHandler;
    /// <inheritdoc cref="ILogger"/>
    private readonly ILogger<AutoImportStarter> _logger;
    /// <inheritdoc cref="IAutoImport"/>
    private readonly IAutoImport _autoImport;

    /// <summary>
    /// Стартер для запуска AutoImport в работу
    /// </summary>
    /// <param name="config"><inheritdoc cref="IOSAutoImportConfig"/></param>
    /// <param name="fwHandler"><inheritdoc cref="IFolderWatchersHandler" /></param>
    /// <param name="logger"><inheritdoc cref="ILogger"/></param>
    /// <param name="serviceProvider">Провайдер сервисов</param>
    /// <param name="autoImportQueueHandler"><inheritdoc cref="IAutoImportQueueHandler"/></param>
    /// <param name="autoImport"><inheritdoc cref="IAutoImport"/></param>
    public AutoImportStarter(IOSAutoImportConfig config, IFolderWatchersHandler fwHandler,
        ILogger<AutoImportStarter> logger, IServiceProvider serviceProvider,
        IAutoImportQueueHandler autoImportQueueHandler, IAutoImport autoImport)
    {
        _config = config;
        _fwHandler = fwHandler;
        _logger = logger;
        _autoImportQueueHandler = autoImportQueueHandler;
        _autoImport = autoImport;

        // Proxy setup runs in the constructor. Its failures are logged and swallowed, so the
        // starter is still created.
        InitProxyOnAuthService(serviceProvider);
    }

    /// <inheritdoc/>
    public async Task StartAutoImport(CancellationToken cancellationToken)
    {
        try
        {
            // When the config disables the service, nothing is started and the method returns at
            // once.
            if (!_config.IsEnabled)
            {
                _logger.LogWarning("Выключаем сервис, так как в конфигурации указано, что он не должен работать.");
                
                return;
            }
            
            _logger.LogInformation("Начинаем процесс запуска автоимпорта!");
            
            _logger.LogInformation("Запущен сервис, отвечающий за автоматический импорт документов в Онлайн-Спринтер.");

            // The queue handler and the watchers handler are both set up before
            // StartAllAutoImportForNormalOrg adds any watcher.
            _autoImportQueueHandler.StartHandler();
            
            // The token given here is the same one that ends the wait below.
            _fwHandler.Init(cancellationToken);

            _autoImport.StartAllAutoImportForNormalOrg();

            // A delay of -1 waits with no timeout. Cancelling the token throws
            // TaskCanceledException, so a normal shutdown also passes through the catch below and
            // logs an error before the exit message.
            await Task.Delay(-1, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Возникла ошибка во время работы сервиса! Выключаемся!");
        }

        _logger.LogInformation("Выходим из процесса автоимпорта!");
    }

    /// <summary>
    /// Инициализировать прокси для сервиса авторизации из конфигурации <see cref="IInitialProxy"/>
    /// </summary>
    /// <param name="serviceProvider">Провайдер сервисов</param>
    private void InitProxyOnAuthService(IServiceProvider serviceProvider)
    {
        try
        {
            // GetRequiredService throws if the service is not registered; the catch below handles
            // that.
            var adapter = serviceProvider.GetRequiredService<IAuthServiceClient>();
            
            var proxy = serviceProvider.GetRequiredService<IInitialProxy>();

            // The client gets the configured proxy through LazyWebProxy.
            adapter.InitProxy(proxy.LazyWebProxy);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка при инициализации прокси для сервиса авторизации!");
        }
    }
}
