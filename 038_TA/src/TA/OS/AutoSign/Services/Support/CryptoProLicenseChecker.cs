/*
 * Reports whether the CryptoPro licence is valid. It queries the adapter on every call unless the
 * configuration turns checking off, and it raises the expiry notification at most once per
 * instance.
 */
using Microsoft.Extensions.Logging;
using TA.OS.AutoSign.Abstractions.Config;
using TA.OS.AutoSign.Abstractions.Services.Notification;
using TA.OS.AutoSign.Abstractions.Services.Support;
using Telbenix.SystemData.Abstractions.CryptoAdapter;

namespace TA.OS.AutoSign.Services.Support;

public class CryptoProLicenseChecker : ICryptoProLicenseChecker
{
    private readonly ILogger<CryptoProLicenseChecker>       _logger;
    private readonly ICryptoProInfoAdapter                  _cryptoProInfoAdapter;
    private readonly IAutoSignConfig                        _autoSignConfig;
    private readonly IAutoSignNotificationProvider          _autoSignNotificationProvider;
    
    private bool _isValid            = false;
    private bool _isNotificationHandle = false;
    public CryptoProLicenseChecker(ICryptoProInfoAdapter cryptoProInfoAdapter,
                                   ILogger<CryptoProLicenseChecker> logger,
                                   IAutoSignConfig autoSignConfig,
                                   IAutoSignNotificationProvider autoSignNotificationProvider)
    {
        _cryptoProInfoAdapter               = cryptoProInfoAdapter;
        _logger                             = logger;
        _autoSignConfig                     = autoSignConfig;
        _autoSignNotificationProvider       = autoSignNotificationProvider;
    }
    public bool IsLicenseValid()
    {
        // When checking is off, this returns true without updating _isValid or sending any
        // notification.
        if (!_autoSignConfig.NeedCheckCPLicense)
        {
            _logger.LogInformation($"Проверка лицензии Крипто-ПРО выполняться не будет из-за настроек конфига!");
            return true;
        }
        _logger.LogTrace($"Проверяем статус лицензии крипто про!");
        // A null result from the adapter, meaning the status is unknown, counts as invalid.
        _isValid = _cryptoProInfoAdapter.IsLicenseValid() ?? false;
        _logger.LogInformation($"Новая проверка статус лицензии. Результат [{_isValid}].");

        // _isNotificationHandle is never reset, so if the licence becomes valid and later lapses
        // again, no second notification is sent.
        if (!_isValid && !_isNotificationHandle)
        {
            _isNotificationHandle = true;
            _autoSignNotificationProvider.HandleCryptoProExpired();
        }
        
        return _isValid;
    }
}
