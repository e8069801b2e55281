/*
 * Calls the integration API over a single HttpClient whose base address comes from configuration.
 * Every public call goes through PerformRequestWithAuthAndRetryInternal, which puts the session
 * token header on the request content, sends it, and classifies the reply with CheckResponse. A
 * 401 triggers one retry with a refreshed token, a 401 carrying API error 1150 throws
 * TariffExpiredException, and any other non-success status throws OSApiNotNormalCodeException.
 * Request bodies are sent as JSON and replies are deserialized from the response stream. Files are
 * uploaded as multipart form data and downloaded into streams created by IStreamHandler.
 */
using System.Net;
using System.Net.Mime;
using System.Text;
using System.Text.Json;
using Helpers.Serializations;
using Helpers.Strings;
using Microsoft.Extensions.Logging;
using TA.OS.Abstractions.Constants;
using TA.OS.Abstractions.Exceptions;
using TA.OS.Abstractions.Interfaces.Configs;
using TA.OS.PerformCommands.Abstractions;
using TA.OS.PerformCommands.Abstractions.Config;
using TA.OS.PerformCommands.Abstractions.Interfaces.Transport;
using TA.OS.PerformCommands.Abstractions.Models;
using TA.OS.PerformCommands.Enums;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.Http.Enums;
using Telbenix.Optimization.Abstractions;

namespace TA.OS.PerformCommands.Transport;

public class RequestClient : IRequestClient
{
    private readonly ILogger<RequestClient> _logger;
    private readonly IOSIntegrationConfig _integrationConfig;
    private readonly IPerformCommandsConfig _performCommandsConfig;
    private readonly IStreamHandler _streamHandler;
    /// <summary>
    /// Created once in the constructor and released in Dispose. Relative endpoint paths are
    /// resolved against its BaseAddress.
    /// </summary>
    private readonly HttpClient _client;

    public RequestClient(ILogger<RequestClient> logger, IOSIntegrationConfig integrationConfig, IHttpClientCreator clientCreator, IPerformCommandsConfig performCommandsConfig, IStreamHandler streamHandler)
    {
        _logger = logger;
        _integrationConfig = integrationConfig;
        _performCommandsConfig = performCommandsConfig;
        _streamHandler = streamHandler;
        _client = InitHttpClient(clientCreator);
    }

    public async Task SendError(PerformErrorDTO errorMsg, IPerformCommandsArgs performCommandsArgs)
    {
        var errorJson = SerializationHelpers.JsonSerialize(errorMsg, true);
        _logger.LogInformation("Отправляем сообщение об ошибке\n" + errorJson);
        // The response is disposed at once; failures surface only as exceptions thrown during the
        // request.
        using var response = await PerformRequestWithAuthAndRetry(OSIntegrationApiEndPoint.Error, new StringContent(errorJson, Encoding.UTF8, MediaTypeNames.Application.Json), performCommandsArgs, HttpMethod.Post);
    }

    public async Task<SignInputDTO> GetSignInput(IPerformCommandsArgs performCommandsArgs, Guid packageChainId, string packageId = null)
    {
        // With no packageId, the second format slot receives an empty string; with packageId "42"
        // it receives "&packageId=42".
        var packageIdParam = string.Empty;
        if (!string.IsNullOrEmpty(packageId))
        {
            packageIdParam = "&packageId=" + packageId;
        }
        // GET requests still carry an empty JSON StringContent because the auth token header is
        // attached to the content headers, not to the request headers.
        using var response = await PerformRequestWithAuthAndRetry(string.Format(OSIntegrationApiEndPoint.GetSignPayload, packageChainId.ToString(), packageIdParam), new StringContent(string.Empty, Encoding.UTF8, MediaTypeNames.Application.Json), performCommandsArgs, HttpMethod.Get);
        var readAsStreamAsync = await response.Content.ReadAsStreamAsync();
        return await JsonSerializer.DeserializeAsync<SignInputDTO>(readAsStreamAsync);
    }

    public async Task<string> UploadFile(Stream content, string sessionId, IPerformCommandsArgs performCommandsArgs)
    {
        using var httpContent = new MultipartFormDataContent();
        // The stream is rewound so the whole stream is sent; a stream that cannot seek is sent
        // from its current position.
        if (content.CanSeek) content.Position = 0;
        // Each upload gets a random ".dat" file name under the form field "file".
        httpContent.Add(new StreamContent(content), "file", $"{Guid.NewGuid()}.dat");
        using var response = await PerformRequestWithAuthAndRetry(string.Format(OSIntegrationApiEndPoint.UploadFile, sessionId), httpContent, performCommandsArgs, HttpMethod.Post);
        var result = await JsonSerializer.DeserializeAsync<ImageFileDTO>(await response.Content.ReadAsStreamAsync());
        // Returns null when the reply body deserializes to null.
        return result?.ImageFileId;
    }

    public async Task<Stream> DownloadFile(string imageFileId, string sessionId, IPerformCommandsArgs performCommandsArgs)
    {
        using var response = await PerformRequestWithAuthAndRetry(string.Format(OSIntegrationApiEndPoint.GetFile, sessionId, imageFileId), new StringContent(string.Empty, Encoding.UTF8, MediaTypeNames.Application.Json), performCommandsArgs, HttpMethod.Get);
        // The body is copied into a stream from IStreamHandler, sized by the body's Length,
        // because the response and its stream are disposed when this method returns.
        await using var tempStream = await response.Content.ReadAsStreamAsync();
        var resultStream = _streamHandler.CreateStream(tempStream.Length);
        await tempStream.CopyToAsync(resultStream);
        // The caller owns the returned stream and must dispose it, as ProcessPackage does.
        return resultStream;
    }

    /// <summary>
    /// Отправляет результат подписания обратно
    /// </summary>
    public async Task<PackageSignResultDTO> SendSignPayloadResult(SignOutputDTO payloadProcessingResult, IPerformCommandsArgs performCommandsArgs)
    {
        var serialized = JsonSerializer.Serialize(payloadProcessingResult);
        using var response = await PerformRequestWithAuthAndRetry(string.Format(OSIntegrationApiEndPoint.PostSignResult), new StringContent(serialized, Encoding.UTF8, MediaTypeNames.Application.Json), performCommandsArgs, HttpMethod.Post);
        return await JsonSerializer.DeserializeAsync<PackageSignResultDTO>(await response.Content.ReadAsStreamAsync());
    }

    /// <summary>
    /// Отправляет результат дешифрования
    /// </summary>
    public async Task SendDecryptionPayloadResult(DecryptOutputDTO payloadProcessingResult, IPerformCommandsArgs performCommandsArgs)
    {
        var serialized = JsonSerializer.Serialize(payloadProcessingResult);
        using var response = await PerformRequestWithAuthAndRetry(string.Format(OSIntegrationApiEndPoint.PostDecryptionResult), new StringContent(serialized, Encoding.UTF8, MediaTypeNames.Application.Json), performCommandsArgs, HttpMethod.Post);
    }

    /// <summary>
    /// Получает инфу по пакету, который предстоит обработать
    /// </summary>
    public async Task<PackageChainDTO> GetPendingPackageChains(IPerformCommandsArgs performCommandsArgs)
    {
        using var response = await PerformRequestWithAuthAndRetry(OSIntegrationApiEndPoint.GetPackageChains, new StringContent(string.Empty, Encoding.UTF8, MediaTypeNames.Application.Json), performCommandsArgs, HttpMethod.Get);
        return await JsonSerializer.DeserializeAsync<PackageChainDTO>(await response.Content.ReadAsStreamAsync());
    }

    /// <summary>
    /// Получает инфу по образу, который предстоит дешифровать
    /// </summary>
    public async Task<DecryptInputDTO> GetDecryptInput(IPerformCommandsArgs performCommandsArgs, Guid packageChainId)
    {
        using var response = await PerformRequestWithAuthAndRetry(string.Format(OSIntegrationApiEndPoint.GetDecryptionPayload, packageChainId.ToString()), new StringContent(string.Empty, Encoding.UTF8, MediaTypeNames.Application.Json), performCommandsArgs, HttpMethod.Get);
        return await JsonSerializer.DeserializeAsync<DecryptInputDTO>(await response.Content.ReadAsStreamAsync());
    }

    /// <summary>
    /// Disposes the shared HttpClient, so this instance can't send requests after this call.
    /// </summary>
    public void Dispose()
    {
        _client.Dispose();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Public entry point that always starts with refreshToken false, so the first attempt uses
    /// whatever token GetToken returns.
    /// </summary>
    public Task<HttpResponseMessage> PerformRequestWithAuthAndRetry(string path, HttpContent requestContent, IPerformCommandsArgs performCommandsArgs, HttpMethod method) => 
        PerformRequestWithAuthAndRetryInternal(path, requestContent, performCommandsArgs, method);

    /// <summary>
    /// refreshToken is true only on the recursive retry, which also asks GetToken for a fresh
    /// token. At most two sends happen per call.
    /// </summary>
    private async Task<HttpResponseMessage> PerformRequestWithAuthAndRetryInternal(string path, HttpContent requestContent, IPerformCommandsArgs performCommandsArgs, HttpMethod method, bool refreshToken = false)
    {
        _logger.LogInformation($"Отправляем [{method}] запрос по адресу {path}");
        try
        {
            if (_performCommandsConfig.LogAllApiBody)
            {
                // JSON bodies are logged in full, and any other body only by length and type, so
                // multipart uploads are never read into a string.
                if (requestContent.Headers.ContentType?.MediaType?.Equals(MediaTypeNames.Application.Json) is true)
                {
                    var body = await requestContent.ReadAsStringAsync();
                    _logger.LogInformation("Запрос, который отправляем \n" + body);
                }
                else
                {
                    _logger.LogInformation($"Отправлен запрос по пути [{path}] длиной [{requestContent.Headers.ContentLength}] и типом [{requestContent.Headers.ContentType}]");
                }
            }
            // The retry reuses the same content object, so the old token header is removed first;
            // otherwise the header would carry two values.
            if (requestContent.Headers.Contains(HeaderElement.AuthSessionToken)) requestContent.Headers.Remove(HeaderElement.AuthSessionToken);
            requestContent.Headers.Add(HeaderElement.AuthSessionToken, await performCommandsArgs.GetToken(refreshToken));
            var response = await _client.SendAsync(new HttpRequestMessage(method, path) { Content = requestContent }, performCommandsArgs.CancellationToken);
            
            var checkResult = await CheckResponse(response, path);
            switch (checkResult)
            {
                // A 401 on the retry ends with OSAuthException. A 401 on the first attempt, when
                // the error code isn't 1150, leads to exactly one retry.
                case CheckResponseResult.AuthError when refreshToken:
                    throw new OSAuthException(path, $"Не удалось выполнить запрос по пути [{path}] из-за ошибок доступа даже после повторной авторизации. Идентификатор абонента [{performCommandsArgs.OsAbonentId}]");
                case CheckResponseResult.AuthError:
                    return await PerformRequestWithAuthAndRetryInternal(path, requestContent, performCommandsArgs, method, true);
                case CheckResponseResult.TariffExpired:
                    throw new TariffExpiredException();
            }
            // Only responses classified as Success reach here; the caller owns the response and
            // disposes it.
            return response;
        }
        catch (OSCertAutException e)
        {
            // OSCertAutException is logged with the abonent id and rethrown unchanged; every other
            // exception passes through without being logged here.
            _logger.LogError(e, $"Ошибка авторизации по сертификату для абонента [{performCommandsArgs.OsAbonentId}]");
            throw;
        }
    }

    private async Task<CheckResponseResult> CheckResponse(HttpResponseMessage response, string path)
    {
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            var content = await response.Content.ReadAsStringAsync();
            // A 401 body is read as CommonError to tell an expired tariff apart from an expired
            // token.
            var authError = SerializationHelpers.JsonDeserialize<CommonError>(content);
            // API error code 1150 maps to TariffExpired, which the caller throws instead of
            // retrying.
            if (authError.ApiErrorCode == 1150)
            {
                _logger.LogError("Для абонента истек тариф по автоподписи");
                return CheckResponseResult.TariffExpired;
            }
            _logger.LogWarning("При запросе по адресу [" + path + "] получен статус код 401 от Api. Пробуем получить новый токен.");				
            return CheckResponseResult.AuthError;
        }
        // Every other non-success status throws, with the response body flattened to a single
        // line, so callers only ever receive success responses.
        if (!response.IsSuccessStatusCode)
        {
            var responseBody = await response.Content.ReadAsStringAsync();
            var message = $"Произошла ошибка при обработке запроса отправленного по адресу [{path}]. Код: [{response.StatusCode}/{(int)response.StatusCode}] Тело ответа: {responseBody.RemoveNewLine()}";
            _logger.LogError(message);
            throw new OSApiNotNormalCodeException(path, response.StatusCode, responseBody.RemoveNewLine());
        }
        _logger.LogInformation($"На запрос по пути [{path}] получен ответ с кодом [{response.StatusCode}/{(int)response.StatusCode}] от Api.");
        if (_performCommandsConfig.LogAllApiBody)
        {
            if (response.Content.Headers.ContentType?.MediaType?.Equals(MediaTypeNames.Application.Json) is true)
            {
                // ReadAsStringAsync buffers the content, so callers can still read the body as a
                // stream after it has been logged.
                var body = await response.Content.ReadAsStringAsync();
                _logger.LogInformation("Ответ от апи при этом \n" + body);
            }
            else
            {
                _logger.LogInformation($"Получен ответ от метода [{path}] длиной [{response.Content.Headers.ContentLength}] и типом [{response.Content.Headers.ContentType}]");
            }
        }
        return CheckResponseResult.Success;
    }

    /// <summary>
    /// Creates the client through the creator with the Base type and points it at the integration
    /// API address from configuration.
    /// </summary>
    private HttpClient InitHttpClient(IHttpClientCreator clientCreator)
    {
        var client = clientCreator.Create(HttpClientType.Base);
        client.BaseAddress = new Uri(_integrationConfig.EndPointInfo.IntegrationApiAddress);
        return client;
    }
}
