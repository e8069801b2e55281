/*
 * Keeps one running AutoSignWorker per organization id. Each worker has its own DI scope and its
 * own cancellation token source, linked to the caller's token. Starting creates the scope and
 * worker, runs MakeAutoSign on the thread pool and stores all of it in a concurrent dictionary
 * keyed by organization id. Stopping cancels that source, awaits the task, disposes the stored
 * record and removes it. A second start for an id that is already stored is rolled back and does
 * not replace the first.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TA.OS.AutoSign.Abstractions.Models.DB;
using TA.OS.AutoSign.Abstractions.Services;
using TA.OS.AutoSign.Models;

namespace TA.OS.AutoSign.Services
{
    public class AutoSignOperator : IAutoSignOperator
    {
        private readonly ILogger<AutoSignOperator> _logger;

        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// An entry exists from a successful TryAdd until StopAutoSign removes it. Each entry owns
        /// the worker's scope and token source.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, StartAutoImportInfo> _serviceScopes;

        public AutoSignOperator(ILogger<AutoSignOperator> logger, IServiceProvider serviceProvider)
        {
            _logger = logger;
            _serviceProvider = serviceProvider;
            _serviceScopes = new ConcurrentDictionary<Guid, StartAutoImportInfo>();
        }

        public void StartAutoSign(OrgData orgData, CancellationToken cancellationToken)
        {
            _logger.LogInformation($"Запрос на включения автоподписи для организации - [{orgData}]");

            StartAutoSignInternal(orgData, cancellationToken);
            _logger.LogInformation($"Сервис автоподписи запущен для организации [{orgData}]");
        }

        public async Task StopAutoSign(Guid orgId)
        {
            _logger.LogInformation($"Запросили остановку для организации с id [{orgId}]");

            // Unknown ids throw here. Callers that may not know whether the organization runs
            // should use StopAutoSignIfExist.
            if (!_serviceScopes.TryGetValue(orgId, out var autoImportInfo))
                throw new InvalidOperationException($"Не найден сервис автоподписи для организации с id - [{orgId}]");

            try
            {
                // The using block disposes the record after the worker task has been awaited, not
                // before.
                using (autoImportInfo)
                {
                    // Passing true makes the first exception thrown by a registered cancellation
                    // callback propagate at once. The general catch below logs it.
                    autoImportInfo.CancellationTokenSource.Cancel(true);
                    // A worker that ends through cancellation makes this await throw; such
                    // exceptions are caught and logged below, so the removal still runs.
                    await autoImportInfo.StartOperationTask;
                }
            }
            catch (ObjectDisposedException)
            {
                _logger.LogWarning(
                    $"Объект обработки автоподписи был удален ранее но остался в описании. Объект работал для организации с id [{orgId}]");
            }
            catch (Exception e)
            {
                _logger.LogWarning(e,
                    $"Обработка автоподписи завершилась с исключением для организации с id [{orgId}]");
            }

            // Removal runs after every outcome above, so a failed stop does not leave an id behind
            // that would make a later start for the same organization fail its TryAdd.
            _serviceScopes.Remove(orgId, out _);

            _logger.LogInformation($"Остановили автоподпись для организации с id-[{orgId}]");
        }

        public async Task StopAutoSignIfExist(Guid orgId)
        {
            _logger.LogTrace($"Запрос на остановку автоподписи для [{orgId}]");
            if (!_serviceScopes.ContainsKey(orgId))
            {
                _logger.LogTrace($"Не будем останавливать организацию так как ее нет в списке [{orgId}]!");
                return;
            }

            await StopAutoSign(orgId);
        }


        private void StartAutoSignInternal(OrgData orgData, CancellationToken cancellationToken)
        {
            // A scope per worker gives its scoped dependencies the worker's lifetime, so they are
            // released when the stored record is disposed.
            var scope = _serviceProvider.CreateScope();

            // The linked source is cancelled when the host token is cancelled, which stops every
            // worker. Cancelling only this source stops just this organization.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            var cancellationTokenNew = cts.Token;

            // orgData is supplied as an explicit constructor argument. The worker's other
            // constructor parameters are resolved from the new scope.
            var service = ActivatorUtilities.CreateInstance<AutoSignWorker>(scope.ServiceProvider,
                orgData);
            // If the token is already cancelled when Task.Run is called, the task ends as
            // cancelled and MakeAutoSign never runs.
            var taskStart =
                Task.Run(() => service.MakeAutoSign(cancellationTokenNew), cancellationTokenNew);

            // The worker is already running before TryAdd. When the id is present, TryAdd returns
            // false and the existing entry is kept.
            var addResult = _serviceScopes.TryAdd(orgData.Id,
                new StartAutoImportInfo()
                {
                    Scope = scope,
                    StartOperationTask = taskStart,
                    CancellationTokenSource = cts,
                    OrgData = orgData,
                    Worker = service,
                    WorkerToken = cancellationTokenNew
                }
            );
            // When the id already exists, the new worker is already running but is not stored, so
            // it is cancelled and its scope and token source are disposed once it finishes.
            if (!addResult)
            {
                _logger.LogError($"Не удалось запустить процесс автоподписи для организации [{orgData.Id}]");
                cts.Cancel();
                // The continuation runs whether the task completes, faults or is cancelled, so
                // cleanup always waits for the rejected worker to exit.
                taskStart.ContinueWith(_ =>
                {
                    cts.Dispose();
                    scope.Dispose();
                }, TaskScheduler.Default);
            }
        }
    }
}
