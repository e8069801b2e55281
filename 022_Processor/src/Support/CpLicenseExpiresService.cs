/*
 * Shows a warning window when the crypto provider license is close to expiring.
 * HandleCpLicenseExpiration runs checks in order and returns at the first one that fails. A
 * private key without a built-in license must have been used, and at most one run may happen per
 * day. The adapter's error level must be at least 6. The license must not be perpetual and must
 * have a known expiry, and the time left must be within the configured threshold. The service is
 * registered as a singleton, so _lastRun carries over between requests.
 */
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DelayService;
using Processor.Interfaces.Support;
using System;
using System.Threading.Tasks;
using TA.Ui.Interfaces.Enums;
using TA.Ui.Interfaces;
using Telbenix.SystemData.Abstractions.CryptoAdapter;
using Telbenix.SystemData.Abstractions.CryptoAdapter.Models;

namespace Processor.Support;

public class CpLicenseExpiresService : ICpLicenseExpiresService
{
    private readonly IConfig _config;
    private readonly ICryptoProInfoAdapter _cryptoProInfoAdapter;
    private readonly ILogger<CpLicenseExpiresService> _logger;
    private readonly IUiOperation _uiOperation;
    private DateTime _lastRun;

    public CpLicenseExpiresService(ILogger<CpLicenseExpiresService> logger,
        IUiOperation uiOperation,
        ICryptoProInfoAdapter cryptoProInfoAdapter,
        IConfig config)
    {
        _logger = logger;
        _uiOperation = uiOperation;
        _cryptoProInfoAdapter = cryptoProInfoAdapter;
        _config = config;
    }

    public async Task HandleCpLicenseExpiration(ICertificateLicenseInfo certLicenseInfo)
    {
        // The service runs only when a private key was used and at least one certificate lacked a
        // built-in license.
        if (certLicenseInfo.AreAllCertsWithCpLicense || !certLicenseInfo.PrivateKeyUsed)
        {
            _logger.LogInformation("Во время работы не были использованы сертификаты с закрытым ключем без встоенной лицензии КП. Пропускаем работу сервиса.");
            return;
        }

        var currentDate = DateTime.Now;

        // A default _lastRun means the service has never run. If the last run was at 09:00 and the
        // next call comes at 20:00 the same day, 11 hours is under one day, so the call is
        // skipped.
        if (_lastRun != default && currentDate - _lastRun < TimeSpan.FromDays(1))
        {
            _logger.LogInformation("С момента последнего запуска сервиса не прошло суток. Пропускаем вызов.");
            return;
        }

        // _lastRun is stamped before the remaining checks, so a call that later stops at the error
        // level or expiry checks still counts as the day's run.
        _lastRun = currentDate;

        if (_cryptoProInfoAdapter.GetCurrentLicenseErrorLevel() < 6)
        {
            _logger.LogInformation("Уровень ошибки лицензии КП меньше 6. Пропускаем работу сервиса.");
            return;
        }

        var licenseInfo = _cryptoProInfoAdapter.GetLicenseInfo();

        if (licenseInfo.IsPerpetual)
        {
            _logger.LogInformation("Лиензия КП бессрочная. Пропускаем работу сервиса.");
            return;
        }

        if (licenseInfo.ExpTime == default)
        {
            _logger.LogInformation("Неизвестна дата окончания действия лицензии КП. Пропускаем работу сервиса.");
            return;
        }

        // With a 30-day threshold, a license expiring in 10 days shows the window, while one
        // expiring in 45 days is skipped. An already expired license gives a negative span, which
        // is below the threshold, so the window is shown.
        if (licenseInfo.ExpTime - currentDate > _config.CpLicenseExpirationThreshold)
        {
            _logger.LogInformation($"Время до окончания срока действия лицензии КП превышает параметр конфига {_config.CpLicenseExpirationThreshold}. Пропускаем работу сервиса.");
            return;
        }

        _logger.LogInformation("Все проверки прошли успешно. Показываем окно о скором истечении срока лицензии КП.");
        await _uiOperation.ShowCpLicenseWillExpireSoonWindow(licenseInfo.ExpTime);
    }
}
