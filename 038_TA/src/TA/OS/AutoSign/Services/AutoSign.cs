/*
 * Acts as the entry point for automatic signing per organization. Start records the host token and
 * marks the worker enabled, launches signing for every active organization read from the database,
 * then waits until that token is cancelled. Requests to start or stop a single organization are
 * passed on to IAutoSignOperator only after CheckAutoSignEnabled passes; otherwise they log a
 * warning and return without error. Settings records are converted to OrgData before they are
 * passed on, and the token stored in Start is given to each worker start.
 */
using Microsoft.Extensions.Logging;
using TA.DB.Abstractions.Models.AutoSign;
using TA.OS.AutoSign.Abstractions.Config;
using TA.OS.AutoSign.Abstractions.Models.DB;
using TA.OS.AutoSign.Abstractions.Services;
using TA.OS.AutoSign.Abstractions.Services.DB;

namespace TA.OS.AutoSign.Services
{
    public class AutoSign : IAutoSign
    {
        private readonly ILogger<AutoSign> _logger;

        private readonly IAutoSignOperator _autoSignOperator;

        private readonly TA.Services.Interfaces.ServiceProviderAdapter.IServiceProviderAdapter _serviceProviderAdapter;

        private readonly IDBDataConverter _dbDataConverter;

        private readonly IAutoSignConfig _autoSignConfig;

        /// <summary>
        /// Holds the default non-cancelling token until Start assigns the host token.
        /// CheckAutoSignEnabled blocks starts before that point.
        /// </summary>
        private CancellationToken _globalCancellationToken;

        private bool _autoSignWorkerEnabled;

        public AutoSign(ILogger<AutoSign> logger,
            IAutoSignOperator autoSignOperator,
            TA.Services.Interfaces.ServiceProviderAdapter.IServiceProviderAdapter serviceProviderAdapter,
            IDBDataConverter dbDataConverter,
            IAutoSignConfig autoSignConfig)
        {
            _logger = logger;
            _autoSignOperator = autoSignOperator;
            _serviceProviderAdapter = serviceProviderAdapter;
            _dbDataConverter = dbDataConverter;
            _autoSignConfig = autoSignConfig;
        }

        public async Task Start(CancellationToken cancellationToken)
        {
            _logger.LogInformation("Пришли на запуск автоподписи!");
            // Both the token and the flag must be set before StartSaveOrg runs. Otherwise
            // StartAutoSignForOrg(OrgData) would return early for every stored organization.
            _globalCancellationToken = cancellationToken;
            _autoSignWorkerEnabled = true;
            StartSaveOrg();

            // A delay of -1 never elapses, so this call only ends when the token is cancelled, and
            // then it throws TaskCanceledException.
            await Task.Delay(-1, cancellationToken);
        }

        /// <summary>
        /// The token may be null; the overload below passes null. It is handed to the converter
        /// unchanged.
        /// </summary>
        public void StartAutoSignForOrg(AutoSignSettings autoSignSettings, string? token)
        {
            try
            {
                _logger.LogInformation($"Запускаем автоподпись для организации с id [{autoSignSettings.OrgId}]");

                var orgData = _dbDataConverter.Convert(autoSignSettings, token);

                StartAutoSignForOrg(orgData);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Ошибка при попытке запуска автоподписи!");
                // Rethrows after logging, so a conversion or start failure still reaches the
                // caller.
                throw;
            }
        }

        public void StartAutoSignForOrg(AutoSignSettings autoSignSettings)
        {
            StartAutoSignForOrg(autoSignSettings, null);
        }

        public void StartAutoSignForOrg(OrgData orgData)
        {
            // When disabled, this returns without starting anything and without throwing. The
            // caller only sees a warning in the log.
            if (!CheckAutoSignEnabled())
                return;

            try
            {
                _logger.LogInformation($"Запускаем автоподпись для организации [{orgData}]");

                _autoSignOperator.StartAutoSign(orgData, _globalCancellationToken);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Ошибка при попытке запуска автоподписи для уже сконвертированной организации!");
                throw;
            }
        }

        /// <summary>
        /// The operator throws InvalidOperationException for an id it is not running. This method
        /// logs that error and rethrows it, while StopAutoSignIfExist skips unknown ids instead.
        /// </summary>
        public async Task StopAutoSignForOrg(Guid orgId)
        {
            if (!CheckAutoSignEnabled())
                return;

            try
            {
                await _autoSignOperator.StopAutoSign(orgId);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"Ошибка при попытке остановить автоподписи для организации с id [{orgId}]!");
                throw;
            }
        }

        public async Task StopAutoSignIfExist(Guid orgId)
        {
            if (!CheckAutoSignEnabled())
                return;

            await _autoSignOperator.StopAutoSignIfExist(orgId);
        }

        private void StartSaveOrg()
        {
            _logger.LogInformation("Запускаем автоподпись для организаций из БД");

            // The database adapter is scoped, so it is resolved inside a scope operation rather
            // than injected into this singleton.
            var orgList = _serviceProviderAdapter.MakeScopeOperation<IAutoSignDbAdapter, List<OrgData>>(
                db => db.GetAllActiveOrg());

            if (!orgList.Any())
            {
                _logger.LogInformation("Данных для автоподписи в БД нет. Будем ждать когда добавят в UI.");
                return;
            }

            foreach (var org in orgList)
            {
                _logger.LogInformation($"Стартуем автоподпись для организации с id [{org.Id}]");

                // A failure for one organization is rethrown here. It ends the loop, so the
                // remaining organizations are not started and Start fails.
                StartAutoSignForOrg(org);
            }
        }

        /// <summary>
        /// The config flag is checked first, so a disabled config always logs the config warning,
        /// even before Start has run.
        /// </summary>
        private bool CheckAutoSignEnabled()
        {
            if (!_autoSignConfig.IsEnabled)
            {
                _logger.LogWarning(
                    "Действия по автоподписи выполняться не будут так как он выключен конфигом!");
                return false;
            }

            if (!_autoSignWorkerEnabled)
            {
                _logger.LogWarning(
                    "Действия по автоподписи выполняться не будут так как обработчик еще не запущен!");
                return false;
            }

            return true;
        }
    }
}
