/*
 * Runs automatic signing for one organisation in a loop. Each pass checks the CryptoPro licence
 * and the certificate expiry, runs LaunchPerformCommands through MakeAutoSignInternal, then waits
 * TimesBetweenRequest. MakeAutoSignInternal sorts failures into a few outcomes: write a
 * certificate, token or tariff status; count a server error; or disable the organisation. Most
 * outcomes notify and start StopAutoSignIfExist without awaiting it. The loop does not break after
 * those handlers and ends only on cancellation, a failed check in MakeAutoSign, or an exception
 * reaching MakeAutoSign. _osServerErrorCount is shared across passes, so server errors accumulate
 * until a successful run clears it.
 */
using Helpers.Exceptions;
using Helpers.Network;
using Microsoft.Extensions.Logging;
using TA.DB.Abstractions.Enums;
using TA.OS.AutoSign.Abstractions.Config;
using TA.OS.AutoSign.Abstractions.Services;
using TA.OS.AutoSign.Abstractions.Services.DB;
using TA.OS.AutoSign.Abstractions.Services.Notification;
using TA.OS.AutoSign.Abstractions.Services.Support;
using TA.OS.AutoSign.Models;
using TA.OS.Abstractions.Enums.Auth;
using TA.OS.Abstractions.Exceptions;
using TA.OS.PerformCommands.Abstractions;
using TA.OS.PerformCommands.Abstractions.Exceptions;
using IxdeTro.Interface.Exceptions;
using Microsoft.Extensions.DependencyInjection;
using TA.OS.AutoSign.Abstractions.Models.DB;

namespace TA.OS.AutoSign.Services;

public class AutoSignWorker : IAutoSignWorker
{
    private readonly ILogger<AutoSignWorker>            _logger;
    private readonly IAutoSignConfig                    _autoSignConfig;
    private readonly IPerformCommands                   _performCommands;
    private readonly ICryptoProLicenseChecker           _cryptoProLicenseChecker;
    private readonly IAutoSignOperator                  _autoSignOperator;
    /// <summary>
    /// The single organisation this worker serves; its Id keys every DB write and every stop
    /// request made here.
    /// </summary>
    private readonly OrgData                            _operateOrgData;
    private readonly IAutoSignDbAdapter                 _autoSignDbAdapter;
    private readonly IAutoSignNotificationProvider      _autoSignNotificationProvider;
    private readonly IServiceProvider                   _serviceProvider;
    
    
    
    //Перечень переменных
    private IPerformCommandsArgs _performArgs;
    /// <summary>
    /// Counts server-type errors since the last successful run; a successful run resets it, so the
    /// limit is consecutive. With MaxServerErrorForOneOrg = 3, the third error in a row stops signing.
    /// </summary>
    private int _osServerErrorCount = 0;

    public AutoSignWorker(ILogger<AutoSignWorker>           logger,
                          IAutoSignConfig                   autoSignConfig,
                          IPerformCommands                  performCommands,
                          ICryptoProLicenseChecker          cryptoProLicenseChecker,
                          IAutoSignOperator                 autoSignOperator, 
                          IServiceProvider                  serviceProvider,
                          OrgData                           operateOrgData,
                          IAutoSignDbAdapter                autoSignDbAdapter,
                          IAutoSignNotificationProvider     autoSignNotificationProvider
                          )
    {
        _logger                         = logger;
        _autoSignConfig                 = autoSignConfig;
        _performCommands                = performCommands;
        _cryptoProLicenseChecker        = cryptoProLicenseChecker;
        _autoSignOperator               = autoSignOperator;
        _serviceProvider                = serviceProvider;
        _operateOrgData                 = operateOrgData;
        _autoSignDbAdapter              = autoSignDbAdapter;
        _autoSignNotificationProvider   = autoSignNotificationProvider;
    }

    public async Task MakeAutoSign(CancellationToken cancellationToken)
    {
        _logger.LogInformation($"Созданы все настройки для работы автоподписи для организации с id=[{_operateOrgData.Id}]");
       
        // ActivatorUtilities resolves any other constructor parameters from the service provider
        // and passes the org data and token explicitly. This runs before the try, so a failure
        // here reaches the caller instead of being logged below.
        _performArgs = ActivatorUtilities.CreateInstance<PerformCommandsArgs>(_serviceProvider, _operateOrgData, cancellationToken);
        try
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // Checked on every pass, so a licence that lapses mid-run stops signing at the
                // start of the next pass.
                if (!_cryptoProLicenseChecker.IsLicenseValid())
                {
                    _logger.LogWarning($"Для организации с id [{_operateOrgData.Id}] останавливаем процесс автоподписи так как истекла лицензия.");
                    // Not awaited: the stop waits for this worker to end, which it does on break.
                    Task.Run(() => _autoSignOperator.StopAutoSignIfExist(_operateOrgData.Id));
                    break;
                }

                // Compared with local time before each pass only. A certificate that expires
                // during a run is caught here on the following pass, or by the crypto or auth
                // handlers.
                if (_operateOrgData.Cert.ExpireDate < DateTime.Now)
                {
                    _logger.LogWarning($"Сертификат для организации с id [{_operateOrgData.Id}] истек");
                    _autoSignDbAdapter.SetCertStatus(_operateOrgData.Id, CertStatus.Expired);
                    _autoSignNotificationProvider.HandleNotificationWihCertError(CertStatus.Expired, _operateOrgData);
                    Task.Run(() => _autoSignOperator.StopAutoSignIfExist(_operateOrgData.Id));
                    break;
                }
                
                await MakeAutoSignInternal(cancellationToken);
                
                _logger.LogInformation($"Ожидаем [{_autoSignConfig.TimesBetweenRequest}] перед тем как начать автоподпись заново для");
                // When the token is cancelled during this wait, Task.Delay throws
                // TaskCanceledException, caught below. This is the usual way the loop ends on
                // cancellation.
                await Task.Delay(_autoSignConfig.TimesBetweenRequest, cancellationToken);
            }
        }
        catch (TaskCanceledException)
        {
            _logger.LogWarning($"Для организации с id [{_operateOrgData.Id}] отмена автоподписи");
        }
        catch (InvalidOperationException ex)
        {
            _logger.LogError(ex, $"Не корректная работа кода!");
            StopAllWorkWithOrg();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Ошибка в процессе автоподписи для организации с id [{_operateOrgData.Id}]!");
        }
        
        _logger.LogInformation($"Остановка процесса автоподписи для организации [{_operateOrgData}]");
    }

    /// <summary>
    /// Performs one signing run and turns its failure into a status change, a server-error count or
    /// a stop request; an InvalidOperationException is passed on to MakeAutoSign.
    /// </summary>
    private async Task MakeAutoSignInternal(CancellationToken cancellationToken)
    {
        OSApiNotNormalCodeException? osApiNotNormalCodeException = null;
        OSCertAutException?          osCertAutException = null;
        
        const int            exceptionOSApi               = 2;
        const int            exceptionOSCertAut           = 1;
        // 0 means no deferred handling is needed after the try, either because the run succeeded
        // or because a catch already handled the failure.
        int                  exceptionType                = 0; 
        
        try
        {
            _logger.LogTrace($"Вызываем обработку PerformCommands для организации с id=[{_operateOrgData.Id}]");
            
            await _performCommands.LaunchPerformCommands(_performArgs);
            // Reached only after a run without exception, so only a fully successful run resets
            // the consecutive server-error count.
            _osServerErrorCount = 0;
            
            _logger.LogTrace($"Обработка PerformCommands для организации с id=[{_operateOrgData.Id}] закончена");
        }
        catch (OperationCanceledException ex)
        {
            _logger.LogWarning("Отмена операции. Ошибка при этом [" + ex.GetAllInnerExceptionMessage()+ "]");
        }
        catch (OSCertAutException ex)
        {
            osCertAutException = ex;
            exceptionType = exceptionOSCertAut;
        }
        catch (OSApiNotNormalCodeException ex)
        {
            osApiNotNormalCodeException = ex;
            exceptionType = exceptionOSApi;
        }
        catch (CryptoOperationException e)
        {
            // Обработка ошибки при работае крипто операции.
            
                var ixdeTroException = e.InnerException as IxdeTroException;
                // Only a IxdeTroException inner exception maps to a certificate status. Any
                // other crypto failure is logged, and signing continues on the next run.
                if (ixdeTroException is not null)
                {
                    //Обработка отдельных ошибок
                    CertStatus certStatus = ixdeTroException.ErrorCode switch
                    {
                        ErrorCodes.CertExpired      => CertStatus.Expired,
                        ErrorCodes.CertChainInvalid => CertStatus.CryptoError,
                        ErrorCodes.CertNoPrivateKey => CertStatus.PrivateKeyNotFound,
                        ErrorCodes.CertRevoked      => CertStatus.CryptoError,
                        ErrorCodes.General          => CertStatus.CryptoError,
                        ErrorCodes.TimeoutRA        => CertStatus.CryptoError,
                        _                           => CertStatus.PrivateKeyNotFound
                    };

                    // None of the mapped values is Normal, so this always notifies and requests a
                    // stop.
                    SetCertStatus(certStatus);
                }
                else
                {
                    _logger.LogError(e, $"Ошибка при работе криптографической операции для организации с id=[{_operateOrgData.Id}]");
                }
        }
        catch (InvalidOperationException)
        {
            // Rethrown so it is not swallowed by the general catch below and reaches MakeAutoSign,
            // which disables the organisation.
            throw;
        }
        catch (HttpRequestException)
        {
          // Treated as no connection: the organisation is disabled on the first occurrence,
          // without using the server-error count.
          HandleNoConnection();
        }
        catch (TariffExpiredException)
        {
            // Stored as a certificate status, TariffExpired, and followed by a notification and a
            // stop request.
            SetTariffExpired();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Ошибка при обработке PerformCommands для организации с id=[{_operateOrgData.Id}]");
        }

        switch (exceptionType)
        {
            case exceptionOSCertAut:
                await HandleAuthError(cancellationToken, osCertAutException!);
                break;
            case exceptionOSApi:
                // Auth-class status codes end signing as an expired token; server-class codes go
                // through the counting limit.
                if (osApiNotNormalCodeException!.HttpStatusCode.IsAuthError())
                {
                    SetTokenExpired();
                }
                else if (osApiNotNormalCodeException!.HttpStatusCode.IsServerError())
                {
                    await HandleServerError(cancellationToken);
                }
                else
                {
                    // Any other status is counted as a server error, so for example a 404 uses up
                    // one of the MaxServerErrorForOneOrg attempts.
                    _logger.LogCritical(osApiNotNormalCodeException,
                        $"ОС вернул статус код отличный от корректного или серверного [{(int)osApiNotNormalCodeException!.HttpStatusCode}]. " +
                        $"Будем считать что ошибка сервера. Путь обработки при этом [{osApiNotNormalCodeException.Path}]");
                    await HandleServerError(cancellationToken);
                }
                break;
        }
    }
    

    /// <summary>
    /// The API status is checked before the certificate status, so a failed API call is handled
    /// even if the certificate status is also bad. Because this runs outside MakeAutoSignInternal's
    /// try, the InvalidOperationException thrown when both statuses are correct goes straight to
    /// MakeAutoSign.
    /// </summary>
    private async Task HandleAuthError(CancellationToken cancellationToken, OSCertAutException ex)
    {
        _logger.LogError(ex, $"Ошибка при попытке авторизации при работе с организацией [{_operateOrgData.Id}]");
        
        if (ex.CertAuthResult.ApiStatus != ApiAuthStatus.Success)
        {
            await HandleApiAuthError(cancellationToken, ex);
            return;
        }
        
        if (ex.CertAuthResult.CertStatus != CertWorkStatus.Correct)
        {
            HandleCertStatus(ex);
            return;
        }
        
        throw new InvalidOperationException($"Статус сертификата и работы с апи корректен, но при этом ошибка авторизации! Идентификатор организации [{_operateOrgData.Id}]");
    }

    /// <summary>
    /// Success never reaches here, because the caller returns earlier for it. NoAccess and
    /// ClientError both end signing as an expired token, and OtherError and ServerError both count
    /// toward the server-error limit.
    /// </summary>
    private async Task HandleApiAuthError(CancellationToken cancellationToken, OSCertAutException ex)
    {
        _logger.LogWarning($"Для организации с id=[{_operateOrgData.Id}] при авторизации во время общения с api статус [{ex.CertAuthResult.ApiStatus}]");
        // Обработка связанная с ошибками при работе с Апи.
        switch (ex.CertAuthResult.ApiStatus)
        {
            case ApiAuthStatus.NoAccess:
                _logger.LogWarning($"ОС при авторизации вернул статус нет доступа. Расскажем об этом юзеру и отключим автоподпись. Проблемная организация [{_operateOrgData}]");
                SetTokenExpired();
                break;
            case ApiAuthStatus.OtherError:
                _logger.LogCritical($"Неожиданный статус код ответа от ОС при авторизации [{ex.CertAuthResult.ServerResponseCode}]. " +
                                    $"Будем считать что произошла ошибка сервера! Обрабатываем данные для организации [{_operateOrgData}]");
                await HandleServerError(cancellationToken);
                break;
            case ApiAuthStatus.ServerError:
                await HandleServerError(cancellationToken);
                break;
            case ApiAuthStatus.NoInternetConnection:
                HandleNoConnection();
                break;
            case ApiAuthStatus.ClientError:
                _logger.LogWarning($"Неожиданный статус код при попытке авторизации для организации с id=[{_operateOrgData.Id}]. Проставим статус на истекший токен и остановим автоподпись!");
                SetTokenExpired();
                break;
            default:
                // Escapes to MakeAutoSign's general catch, which logs it and ends the loop without
                // disabling the organisation.
                throw new ArgumentOutOfRangeException(
                    $"Для статуса работы с API не описанное поведение для состояния [{ex.CertAuthResult.ApiStatus}]");
        }
    }

    /// <summary>
    /// Called only when the certificate status is not Correct, so Correct falls to the default
    /// branch and throws.
    /// </summary>
    private void HandleCertStatus(OSCertAutException ex)
    {
        _logger.LogWarning($"Для организации с id=[{_operateOrgData.Id}] при авторизации и расшифровке токена получили статус [{ex.CertAuthResult.CertStatus}]");
        // Обработка связанная со статусом сертификата.
        switch (ex.CertAuthResult.CertStatus)
        {
            case CertWorkStatus.None:
                _logger.LogCritical($"Не проставлен статус для работы с сертификатом при условии что апи статус норма! Данные по организации [{_operateOrgData}]");
                // Disables the organisation without any user notification, unlike the mapped
                // certificate statuses below.
                StopAllWorkWithOrg();
                break;
            case CertWorkStatus.NotFoundPrivateKey:
                SetCertStatus(CertStatus.PrivateKeyNotFound);
                break;
            case CertWorkStatus.Expired:
                SetCertStatus(CertStatus.Expired);
                break;
            case CertWorkStatus.CryptoError:
                SetCertStatus(CertStatus.CryptoError);
                break;
            default:
                throw new ArgumentOutOfRangeException(
                    $"Для статуса работы с сертификатом после авторизации не описанное поведение для состояния [{ex.CertAuthResult.ApiStatus}]");
        }
    }

    /// <summary>
    /// Records the auth failure, notifies the user and requests a stop; the running pass still
    /// finishes its current loop iteration.
    /// </summary>
    private void SetTokenExpired()
    {
        _autoSignDbAdapter.SetOrgAuthFailed(_operateOrgData.Id);
        _autoSignNotificationProvider.HandleOSAuthError(_operateOrgData);
        Task.Run(() => _autoSignOperator.StopAutoSignIfExist(_operateOrgData.Id));
    }
    
    private void SetTariffExpired()
    {
        _autoSignDbAdapter.SetCertStatus(_operateOrgData.Id, CertStatus.TariffExpired);
        _autoSignNotificationProvider.HandleTariffExpired(_operateOrgData);
        Task.Run(() => _autoSignOperator.StopAutoSignIfExist(_operateOrgData.Id));
    }

    /// <summary>
    /// Each call below the limit waits TimeOfDelayAfterServerError, and MakeAutoSign then waits
    /// TimesBetweenRequest as well. With a limit of 3, the first two consecutive errors each cost
    /// both delays, and the third error disables the organisation. Reaching the limit does not
    /// reset the counter.
    /// </summary>
    private async Task HandleServerError(CancellationToken cancellationToken)
    {
         _osServerErrorCount++;
        
         if (_osServerErrorCount >= _autoSignConfig.MaxServerErrorForOneOrg)
         {
             _logger.LogWarning($"Останавливаем автоподпись так как количество 5xx ответов превысило [{_autoSignConfig.MaxServerErrorForOneOrg}]. " +
                                $"Данные по организации [{_operateOrgData}]");
             _autoSignDbAdapter.DisableAutoSignOrg(_operateOrgData.Id);
             _autoSignNotificationProvider.HandleOSServerError();
             Task.Run(() => _autoSignOperator.StopAutoSignIfExist(_operateOrgData.Id));
         }
         else
         {
             _logger.LogWarning($"ОС вернул серверную ошибку уже [{_osServerErrorCount}]. Всего доступно для возврата [{_autoSignConfig.MaxServerErrorForOneOrg}]." +
                                $"Ожидаем [{_autoSignConfig.TimeOfDelayAfterServerError}] " +
                                $"Описание организации которую коснулось [{_operateOrgData}]");
             // Cancellation here throws TaskCanceledException out of MakeAutoSignInternal to
             // MakeAutoSign's catch.
             await Task.Delay(_autoSignConfig.TimeOfDelayAfterServerError, cancellationToken);
         }
    }
    
    /// <summary>
    /// Uses the same disable, notification and stop path as reaching the server-error limit, but
    /// acts on the first occurrence.
    /// </summary>
    private void HandleNoConnection()
    {
        _logger.LogWarning($"Останавливаем автоподпись так как отсутствует подключение к интернету. " +
                           $"Данные по организации [{_operateOrgData}]");
        _autoSignDbAdapter.DisableAutoSignOrg(_operateOrgData.Id);
        _autoSignNotificationProvider.HandleOSServerError();
        Task.Run(() => _autoSignOperator.StopAutoSignIfExist(_operateOrgData.Id));
    }
    
    /// <summary>
    /// Disables and stops without notifying the user; used for states that the status handling
    /// cannot map.
    /// </summary>
    private void StopAllWorkWithOrg()
    {
        _autoSignDbAdapter.DisableAutoSignOrg(_operateOrgData.Id);
        Task.Run(() => _autoSignOperator.StopAutoSignIfExist(_operateOrgData.Id));
    }

    /// <summary>
    /// Normal only writes the status. Every other status also notifies the user and requests a
    /// stop.
    /// </summary>
    private void SetCertStatus(CertStatus certStatus)
    {
        _logger.LogInformation($"Проставляем для сертификата c id [{_operateOrgData.Cert.Id}] статус [{certStatus}]");
        _autoSignDbAdapter.SetCertStatus(_operateOrgData.Id, certStatus);
        if (certStatus == CertStatus.Normal)
            return;
       _autoSignNotificationProvider.HandleNotificationWihCertError(certStatus, _operateOrgData);
       Task.Run(() => _autoSignOperator.StopAutoSignIfExist(_operateOrgData.Id));
    }
}
