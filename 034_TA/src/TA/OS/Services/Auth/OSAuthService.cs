/*
 * Authenticates a subscriber with the OS API by certificate and returns the outcome as a
 * CertAuthResult. AuthByCert validates the arguments and then calls MakeAuthOnServer, which posts
 * the certificate body and maps the HTTP outcome or a caught exception to an ApiAuthStatus. Only
 * after a successful response does DecryptToken decrypt the base64 PKCS#7 token with the
 * certificate selected by its thumbprint. Network and decryption failures come back as status
 * values, not exceptions; only argument errors and the cancellation check between the two stages
 * throw.
 */
using System.Net;
using System.Text;
using Helpers;
using Helpers.Network;
using Helpers.Serializations;
using Microsoft.Extensions.Logging;
using TA.OS.Abstractions.Constants;
using TA.OS.Abstractions.Enums.Auth;
using TA.OS.Abstractions.Exceptions;
using TA.OS.Abstractions.Interfaces.Configs;
using TA.OS.Abstractions.Interfaces.Services;
using TA.OS.Abstractions.Models.Auth;
using TA.OS.Services.Auth.Models;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.Http.Enums;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;

namespace TA.OS.Services.Auth;

/// <summary>
/// Сервис авторизации абонентов в ТА.ОС
/// </summary>
public class OSAuthService: IOSAuthService
{
    private readonly ILogger<OSAuthService>              _logger;
    private readonly IOSIntegrationConfig                _integrationConfig;
    private readonly IHttpClientCreator                  _httpClientCreator;
    /// <summary>
    /// Decrypts PKCS#7 data from one stream into another, using the certificate named by its
    /// thumbprint.
    /// </summary>
    private readonly IPkcs7DecryptAdapter                _pkcs7DecryptAdapter;

    /// <inheritdoc cref="OSAuthService"/>
    public OSAuthService(ILogger<OSAuthService> logger, 
        IOSIntegrationConfig integrationConfig, 
        IHttpClientCreator httpClientCreator,
        IPkcs7DecryptAdapter pkcs7DecryptAdapter)
    {
        _logger              = logger;
        _integrationConfig   = integrationConfig;
        _httpClientCreator   = httpClientCreator;
        _pkcs7DecryptAdapter = pkcs7DecryptAdapter;
    }

    /// <inheritdoc />
    public async Task<CertAuthResult> AuthByCert(
        Guid abonentId, 
        CertToAuthInfo certToAuthInfo, 
        CancellationToken cancellationToken)
    {
        // The checks run in this order: empty id, null certificate data, then the certificate
        // data's own IsValid rules. Each failure throws ArgumentException before any request is
        // sent.
        if (abonentId == Guid.Empty)
        {
            throw new ArgumentException("Переданный идентификатор абонента не корректен!");
        }

        if (certToAuthInfo == null)
        {
            throw new ArgumentException("Не переданы данные о сертификате для авторизации!");
        }
        
        if (certToAuthInfo.IsValid(out var reason) == false)
        {
            throw new ArgumentException($"Данные о сертификате не валидны в рамках {reason}!");
        }
        
        return await AuthByCertInternal(abonentId, certToAuthInfo, cancellationToken);
    }

    private async Task<CertAuthResult> AuthByCertInternal(
        Guid abonentId,
        CertToAuthInfo certToAuthInfo,
        CancellationToken cancellationToken)
    {
        // MakeAuthOnServer catches its own exceptions, so this call yields a tuple even on
        // failure. The token is non-empty only when the status is Success.
        var (apiStatus, serverCode, result) = await MakeAuthOnServer(abonentId, certToAuthInfo, cancellationToken);
        // On failure the result carries the API status and the HTTP code, which is -1 when no
        // response was received. It has no token, and CertStatus keeps its default value.
        if (apiStatus != ApiAuthStatus.Success)
            return new CertAuthResult
            {
                ApiStatus            = apiStatus,
                ServerResponseCode = serverCode,
            };

        // Both stages turn exceptions into statuses, so this is the point where a cancellation
        // requested during the HTTP call surfaces as an exception before decryption starts.
        cancellationToken.ThrowIfCancellationRequested();

        // во время успешной авторизации, мы пытаемся дешифровать
        return DecryptToken(abonentId, certToAuthInfo, cancellationToken, (apiStatus, serverCode, result));
    }

    private async Task<(ApiAuthStatus apiStatus, int serverResponseCode, string token)> MakeAuthOnServer(
        Guid abonentId, 
        CertToAuthInfo certToAuthInfo,
        CancellationToken cancellationToken)
    {
        try
        {
            // вызываем запрос к ОС на авторизацию
            using var response = await GetAuthResponseMessage(
                abonentId,
                certToAuthInfo, 
                cancellationToken);

            // The status is logged both by name and by number, for example [Unauthorized|401].
            _logger.LogInformation($"Метод авторизации для абонента - [{abonentId}] с отпечатком - [{certToAuthInfo.Thumb}] вернул статус код [{response.StatusCode}|{(int)response.StatusCode}]");

            // если авторизация прошла не успешно, то нужно обработать тип ошибки
            if (response.IsSuccessStatusCode == false)
                return (GetApiStatus(response.StatusCode), (int)response.StatusCode, string.Empty);

            // все ок, токен получен, отдаём его для дешифровки
            var str = await response.Content.ReadAsStringAsync();
            _logger.LogTrace(
                $"Полученный ответ на запрос авторизации для абонента - [{abonentId}] с отпечатком - [{certToAuthInfo.Thumb}] - [{str}]");

            // The body must deserialize to CertAuthResponse. Any exception thrown here goes to the
            // general catch below and yields OtherError.
            var authResult = SerializationHelpers.JsonDeserialize<CertAuthResponse>(str);

            // The code is always reported as 200, whatever 2xx code the server actually returned.
            return (ApiAuthStatus.Success, 200, authResult.Token);
        }
        catch (HttpRequestException ex)
        {
            // A transport-level failure is reported as a lost connection. The code -1 marks that
            // there was no HTTP status.
            _logger.LogError(ex, $"Возник HttpRequestException при запросе авторизации - считаем, что проблемы с интернетом.");
            return (ApiAuthStatus.NoInternetConnection, -1, string.Empty);
        }
        catch (OSCertAutException ex)
        {
            // A certificate authentication exception is reported as NoAccess, and its result
            // properties are logged.
            _logger.LogError(ex, "Ну тип тут " + ex.CertAuthResult.PropertyList());
            return (ApiAuthStatus.NoAccess, -1, string.Empty);
        }
        catch (Exception e)
        {
            // Any other exception ends up here, including TaskCanceledException from the HTTP
            // call, so a cancellation or timeout becomes OtherError.
            _logger.LogError(e, $"Ошибка при попытке авторизоваться по сертификату для абонента - [{abonentId}] с отпечатком - [{certToAuthInfo.Thumb}]");
            return (ApiAuthStatus.OtherError, -1, string.Empty);
        }
    }

    /// <summary>
    /// Дешифровка токена авторизации
    /// </summary>
    private CertAuthResult DecryptToken(
        Guid abonentId, 
        CertToAuthInfo certToAuthInfo,
        CancellationToken cancellationToken,
        (ApiAuthStatus apiStatus, int code, string token) authResult)
    {
        _logger.LogInformation($"Получен токен авторизации при работе с ОС для абонента - [{abonentId}] с отпечатком - [{certToAuthInfo.Thumb}]. Начинаем его дешифровку!");

        try
        {
            // 1 - выбрали сертификат
            // 2 - используя сертификат, получили base64 токен авторизации
            // 3 - перевели его в массив байтов
            using var sourceMemoryStream = new MemoryStream(Convert.FromBase64String(authResult.token));
            // If the token is not valid base64, Convert.FromBase64String throws FormatException,
            // which the last catch turns into CryptoError.
            using var destinationMemoryStream = new MemoryStream();

            _logger.LogInformation($"Выполняем дешифровку токена для абонента - [{abonentId}] с отпечатком - [{certToAuthInfo.Thumb}]");
            // Decrypt writes the plaintext into destinationMemoryStream.
            _pkcs7DecryptAdapter.Decrypt(sourceMemoryStream, destinationMemoryStream, certToAuthInfo.Thumb, cancellationToken);
            _logger.LogInformation($"Успешная дешифровка токена для абонента - [{abonentId}] с отпечатком - [{certToAuthInfo.Thumb}]");
            destinationMemoryStream.Seek(0, SeekOrigin.Begin);

            // The decrypted bytes are read as UTF-8 and become the result token. ApiStatus stays
            // Success, passed through from the server step.
            return new CertAuthResult
            {
                ApiStatus            = authResult.apiStatus,
                ResultToken        = Encoding.UTF8.GetString(destinationMemoryStream.ToArray()),
                CertStatus            = CertWorkStatus.Correct
            };

        }
        catch (IxdeTroException ex)
        {
            // The inner exception's code takes priority, and the outer code is used only when the
            // inner one maps to the generic CryptoError. Example: the inner code is unlisted and
            // gives CryptoError, the outer is PIN_INCORRECT, so the result is WrongPin.
            CertWorkStatus certStatus;
            if (ex.InnerException is IxdeTroException tas && tas != null)
            {
                certStatus = GetCertWorkStatus(tas.ErrorCode);
                var otherCertStatus = GetCertWorkStatus(ex.ErrorCode);
                if (certStatus == CertWorkStatus.CryptoError)
                {
                    certStatus = otherCertStatus;
                }
            }
            else
            {
                certStatus = GetCertWorkStatus(ex.ErrorCode);    
            }
            
            // The server authentication succeeded but there is no token, so the caller can tell
            // certificate problems apart from API problems.
            return new CertAuthResult
            {
                ApiStatus = authResult.apiStatus,
                CertStatus            = certStatus,
            };
        }
        catch (Exception e)
        {
            // Any non-crypto failure, including a bad base64 token, is reported as CryptoError.
            _logger.LogError(e, $"Не удалось выполнить дешифровку для абонента - [{abonentId}] с отпечатком - [{certToAuthInfo.Thumb}] после получения токена!");
            return new CertAuthResult
            {
                CertStatus           = CertWorkStatus.CryptoError,
                ApiStatus = authResult.apiStatus
            };
        }
    }

    private CertWorkStatus GetCertWorkStatus(ErrorCodes cryptoErrorCode)
    {
        // This maps the crypto provider's error codes to certificate statuses. Expired, signature
        // failure, not found and damaged containers all give Expired, and an incorrect PIN gives
        // WrongPin. Any other code gives CryptoError, which DecryptToken treats as "no specific
        // reason".
        return cryptoErrorCode switch
        {
            ErrorCodes.CRYPTOPRO_ERROR_CERT_EXPIRED        => CertWorkStatus.Expired,
            ErrorCodes.CRYPTOPRO_ERROR_CERT_SIGNATURE_FAIL => CertWorkStatus.Expired,
            ErrorCodes.CRYPTOPRO_ERROR_CERT_NOT_FOUND      => CertWorkStatus.Expired,
            ErrorCodes.CRYPTOPRO_ERROR_PIN_INCORRECT       => CertWorkStatus.WrongPin,
            ErrorCodes.CRYPTOPRO_ERROR_CONTAINERS_DAMAGED => CertWorkStatus.Expired,
            _                                              => CertWorkStatus.CryptoError
        };
    }

    /// <summary>
    /// Запрос авторизации 
    /// </summary>
    /// <param name="abonentId">Идентификатор абонента для которого выполняется авторизация</param>
    /// <param name="certToAuthInfo">Данные о сертификате</param>
    /// <param name="cancellationToken">Токен отмены</param>
    /// <returns>Ответ на запрос авторизации</returns>
    private async Task<HttpResponseMessage> GetAuthResponseMessage(
        Guid abonentId,
        CertToAuthInfo certToAuthInfo, 
        CancellationToken cancellationToken)
    {
        // A client of type DefaultState is requested from the creator for each call.
        var httpClient = _httpClientCreator.Create(HttpClientType.DefaultState);
        var authRequest = new CertAuthRequest
        {
            AbonentId         = abonentId,
            CertificateBody = certToAuthInfo.Body,
            Product = OSIntegrationApiEndPoint.AuthProduct,
        };
        var requestJson = SerializationHelpers.JsonSerialize<CertAuthRequest>(authRequest, true);
        _logger.LogTrace($"Делаем запрос на авторизацию  для абонента - [{abonentId}] с отпечатком - [{certToAuthInfo.Thumb}]");
        // The URL is a plain concatenation of the configured base address and the endpoint path,
        // so any separator has to come from one of those two strings.
        return await httpClient.PostAsync(
            _integrationConfig.EndPointInfo.IntegrationApiAddress + OSIntegrationApiEndPoint.AuthByCert, 
            new StringContent(requestJson, Encoding.UTF8, "application/json"),
            cancellationToken);
    }

    private ApiAuthStatus GetApiStatus(HttpStatusCode response)
    {
        // Unauthorized is checked first so that a 401 is reported as NoAccess rather than as the
        // broader client-error status. Example: 401 gives NoAccess, 403 gives ClientError.
        if (response == HttpStatusCode.Unauthorized)
        {
            return ApiAuthStatus.NoAccess;
        }

        if (response.IsClientError())
        {
            return ApiAuthStatus.ClientError;
        }

        if (response.IsServerError())
        {
            return ApiAuthStatus.ServerError;
        }

        if (response.IsGoodHttpCode())
        {
            return ApiAuthStatus.Success;
        }

        return ApiAuthStatus.OtherError;
    }
}
