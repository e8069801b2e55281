/*
 * Wraps the integration API's HTTP calls for importing a document into drafts, checking import
 * status and uploading file content, either whole or as numbered chunks. Each public method checks
 * its arguments and throws ArgumentException from the call itself. It then hands off to a private
 * async method that returns an UnAuthorize response without calling out when the token is empty.
 * Both kinds of upload build a multipart form and share one private UploadFile that posts it and
 * parses the returned id. All requests go through one lazily built HttpClient, with a bearer token
 * and relative endpoint paths.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using TA.OS.AutoImport.Abstractions.Interfaces.Api;
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Const;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
using TA.OS.AutoImport.Abstractions.Models.Parameters;
using TA.OS.AutoImport.Abstractions.Models.Responses;
using TA.OS.Abstractions.Constants;
using TA.OS.Abstractions.Interfaces.Configs;
using TA.Services.Interfaces.Http;
using Helpers.Network;
using Helpers.Serializations;
using TA.OS.AutoImport.Helpers;
using TA.OS.PerformCommands.Abstractions.Models;

namespace TA.OS.AutoImport.Api;

public class OSApiWorker : IOSApiWorker
{
    private readonly ILogger<OSApiWorker> _logger;
    private readonly IOSAutoImportConfig _config;
    private readonly IOSIntegrationConfig _osIntegrationConfig;
    /// <summary>
    /// Built on first use, so the config's IntegrationApiAddress is read only then. Lazy's default
    /// mode runs the factory once even when first calls overlap, and every relative request URI
    /// below resolves against the BaseAddress set here.
    /// </summary>
    private readonly Lazy<HttpClient> _httpClient;

    public OSApiWorker(ILogger<OSApiWorker> logger,
        IOSAutoImportConfig config,
        IHttpClientCreator httpClientCreator,
        IOSIntegrationConfig osIntegrationConfig)
    {
        _logger = logger;
        _config = config;
        _osIntegrationConfig = osIntegrationConfig;
        _httpClient = new Lazy<HttpClient>(() =>
        {
            var client = httpClientCreator.Create(Services.Interfaces.Http.Enums.HttpClientType.Statistics);
            client.BaseAddress = new Uri(_osIntegrationConfig.EndPointInfo.IntegrationApiAddress);
            return client;
        });
    }

    /// <summary>
    /// This method is not async, so an empty id throws from the call itself rather than from the
    /// returned task. It passes isAsync false, which picks the ImportDraft endpoint and turns off
    /// the 400 handling in ImportDraftInternal.
    /// </summary>
    public Task<CommonResponse> ImportDraft(Guid id, string authToken, CancellationToken cancellationToken)
    {
        if (id == Guid.Empty)
        {
            throw new ArgumentException($"Передан пустой id!");
        }

        return ImportDraftInternal(id, authToken, false, cancellationToken);
    }

    /// <summary>
    /// Same check as ImportDraft, but isAsync true picks the ImportDraftAsync endpoint and lets a
    /// 400 carrying the matching error code count as Success.
    /// </summary>
    public Task<CommonResponse> ImportDraftAsync(Guid id, string authToken, CancellationToken cancellationToken)
    {
        if (id == Guid.Empty)
        {
            throw new ArgumentException($"Передан пустой id!");
        }

        return ImportDraftInternal(id, authToken, true, cancellationToken);
    }

    public Task<ImportStatusResponse> CheckImportStatus(Guid id, string authToken, CancellationToken cancellationToken)
    {
        if (id == Guid.Empty)
        {
            throw new ArgumentException($"Передан пустой id!");
        }

        return CheckImportDraftStatusInternal(id, authToken, cancellationToken);
    }

    public Task<UploadResponse> UploadChunk(ChunkParams chunkParams,
        string authToken,
        CancellationToken cancellationToken)
    {
        // Chunk indices start at 1, the chunk must hold bytes, the total file size must be
        // positive and a file name is required. Breaking any of these throws, with chunkParams'
        // text in the message.
        if (chunkParams.Id == Guid.Empty
            || chunkParams.Index < 1
            || chunkParams.Content.Length <= 0
            || chunkParams.CommonFileSize <= 0
            || string.IsNullOrEmpty(chunkParams.FileName))
        {
            throw new ArgumentException($"Переданы некорректные аргументы: {chunkParams}");
        }

        return UploadChunkInternal(chunkParams, authToken, cancellationToken);
    }

    public Task<UploadResponse> UploadFile(Stream content, string fileName, string authToken,
        CancellationToken cancellationToken)
    {
        // Only the length is checked here; the token is checked later and is reported in the
        // response instead of being thrown.
        if (content.Length <= 0)
        {
            throw new ArgumentException($"Размер контента не может быть равным или меньшим, чем 0! " +
                                        $"Размер контента: {content.Length}");
        }

        return UploadFileInternal(content, fileName, authToken, cancellationToken);
    }

    private async Task<CommonResponse> ImportDraftInternal(Guid id,
        string authToken,
        bool isAsync,
        CancellationToken cancellationToken)
    {
        // An empty token gives an UnAuthorize response and no request is sent; the other private
        // call methods open with the same check.
        if (string.IsNullOrEmpty(authToken))
        {
            return new CommonResponse(ResponseStatus.UnAuthorize,
                "Передан пустой токен авторизации!");
        }

        // ParseQueryString on an empty string yields a collection whose ToString URL-encodes the
        // pairs and joins them with &. The bool is written by ToString as True or False.
        NameValueCollection queryStringParams = HttpUtility.ParseQueryString(string.Empty);
        queryStringParams[OSAutoImportApiKeyWords.ImportItemId] = id.ToString();
        queryStringParams[OSAutoImportApiKeyWords.KeepOriginalFileName] = _config.KeepOriginalFileName.ToString();
        var queryString = queryStringParams.ToString();

        var endPoint = isAsync ? OSIntegrationApiEndPoint.ImportDraftAsync : OSIntegrationApiEndPoint.ImportDraft;
        using var importRequest = new HttpRequestMessage
        {
            RequestUri = new Uri(endPoint + "?" + queryString, UriKind.Relative),
            Method = HttpMethod.Post
        };
        importRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);

        using var response = await _httpClient.Value.SendAsync(importRequest, cancellationToken);

        // The body is read whatever the status, so it can be logged and returned in every outcome.
        var content = await response.Content.ReadAsStringAsync();
        _logger.LogTrace($"Была осуществлена попытка импортировать в черновики документ " +
                         $"с id = [{id}]. Код ответа сервера: [{(int)response.StatusCode}]. Тело: [{content}]");
        if (response.IsSuccessStatusCode)
        {
            return new CommonResponse(response.StatusCode.ToResponseStatus(), content);
        }

        _logger.LogWarning($"Не удалось импортировать в черновики документ с id = [{id}]. " +
                           $"Код ответа сервера: [{(int)response.StatusCode}]. Тело: [{content}]!");

        // Only on the async endpoint, a 400 whose body has ApiErrorCode 1230 is turned into
        // Success and keeps the body. Any other failure keeps the status mapped from the code.
        if (isAsync && response.StatusCode == HttpStatusCode.BadRequest && CheckIsResultAboutFileAlreadyUpload(content))
        {
            return new CommonResponse(ResponseStatus.Success, content);
        }

        return new CommonResponse(response.StatusCode.ToResponseStatus(), content);
    }

    private async Task<ImportStatusResponse> CheckImportDraftStatusInternal(Guid id, string authToken,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrEmpty(authToken))
        {
            return new ImportStatusResponse(null, ResponseStatus.UnAuthorize, "Передан пустой токен авторизации!");
        }

        // The id goes into the query unencoded, which is enough because a Guid's text holds only
        // hex digits and hyphens.
        using var checkStatusRequest = new HttpRequestMessage
        {
            RequestUri = new Uri(
                $"{OSIntegrationApiEndPoint.ImportStatus}?{OSAutoImportApiKeyWords.ImportItemId}={id}",
                UriKind.Relative),
            Method = HttpMethod.Get
        };
        checkStatusRequest.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);

        using var response = await _httpClient.Value.SendAsync(checkStatusRequest, cancellationToken);
        
        var content = await response.Content.ReadAsStringAsync();
        _logger.LogInformation($"Результат проверки файла с id [{id}] на импорт закончился статус кодом [{response.StatusCode}/{(int)response.StatusCode}] результатом [{content}]");
        // A failed status returns through the two-argument constructor, so the body is never
        // parsed into a result object.
        if (!response.IsSuccessStatusCode)
        {
            return new ImportStatusResponse(response.StatusCode.ToResponseStatus(), content);
        }

        // The converter lets enum members in the body arrive as their names rather than as
        // numbers.
        var serializeOptions = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
        var resultObject = content.JsonDeserialize<ImportStatusApiResponse>(serializeOptions);
        return new ImportStatusResponse(resultObject, response.StatusCode.ToResponseStatus(), content);
    }

    private async Task<UploadResponse> UploadChunkInternal(ChunkParams chunkParams,
        string authToken,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrEmpty(authToken))
        {
            return new UploadResponse(ResponseStatus.UnAuthorize, "Передан пустой токен авторизации!", Guid.Empty);
        }

        // Rewinds seekable streams so that a stream already read is sent from its first byte; a
        // non-seekable stream is sent from wherever it stands.
        if (chunkParams.Content.CanSeek)
        {
            chunkParams.Content.Position = 0;
        }

        // The file part comes first, followed by the chunk's index, the total file size and the
        // import item id as named string fields.
        using var formData = new MultipartFormDataContent
        {
            CreateStreamContent(chunkParams.Content, chunkParams.FileName),
            
            {new StringContent(chunkParams.Index.ToString()), OSAutoImportApiKeyWords.Index},
            {new StringContent(chunkParams.CommonFileSize.ToString()), OSAutoImportApiKeyWords.FileSize},
            {new StringContent(chunkParams.Id.ToString()), OSAutoImportApiKeyWords.ImportItemId}
        };
        return await UploadFile(formData, authToken, cancellationToken);
    }

    private StreamContentTx CreateStreamContent(Stream content, string fileName)
    {
        // Turns each UTF-8 byte into one char, so the header carries the name's raw UTF-8 bytes.
        // For example, é (U+00E9) becomes the two chars 0xC3 and 0xA9, while ASCII names pass
        // through unchanged.
        var newFileName = new string(Encoding.UTF8.GetBytes(fileName).Select(b => (char)b).ToArray());
        var streamContent = new StreamContentTx(content, true);
        // The Content-Disposition header is set by hand, with the part name file and the
        // byte-per-char file name in quotes.
        streamContent.Headers.Add("Content-Disposition", "form-data; name=\"file\"; filename=\"" + newFileName + "\"");
        return streamContent;
    }

    private async Task<UploadResponse> UploadFileInternal(Stream content,
        string fileName,
        string authToken,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrEmpty(authToken))
        {
            return new UploadResponse(ResponseStatus.UnAuthorize, "Передан пустой токен авторизации!", Guid.Empty);
        }

        if (content.CanSeek)
        {
            content.Position = 0;
        }

        // A whole-file upload sends only the file part, with no index, size or id fields.
        using var formData = new MultipartFormDataContent
        {
            CreateStreamContent(content, fileName)
        };
        return await UploadFile(formData, authToken, cancellationToken);
    }

    private bool CheckIsResultAboutFileAlreadyUpload(string responseContent)
    {
        try
        {
            var errorContent = responseContent.JsonDeserialize<CommonError>();
            // Returns true only when the body deserializes and its ApiErrorCode equals 1230. Any
            // exception while parsing is logged and gives false, so a body that is not JSON leaves
            // the failure status in place.
            return errorContent.ApiErrorCode == 1230;
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, $"При попытке парсинга результата возникла ошибка!Сам результат [{responseContent}]");
            return false;
        }
    }

    private async Task<UploadResponse> UploadFile(MultipartFormDataContent formData,
        string authToken,
        CancellationToken cancellationToken)
    {
        // Chunk uploads and whole-file uploads both post to the same Upload endpoint; they differ
        // only in the form fields.
        using var request = new HttpRequestMessage
        {
            RequestUri = new Uri(OSIntegrationApiEndPoint.Upload, UriKind.Relative),
            Method = HttpMethod.Post,
            Content = formData
        };

        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authToken);

        using var response = await _httpClient.Value.SendAsync(request, cancellationToken);
        var responseContent = await response.Content.ReadAsStringAsync();
        // A failure returns Guid.Empty as the id, together with the mapped status and the body.
        if (!response.IsSuccessStatusCode)
        {
            _logger.LogWarning(
                $"Сделан запрос по адресу: [{OSIntegrationApiEndPoint.Upload}]. " +
                $"Код ответа: [{(int)response.StatusCode}]. " +
                $"Тело: [{responseContent}].");

            return new UploadResponse(response.StatusCode.ToResponseStatus(), responseContent,
                Guid.Empty);
        }

        _logger.LogTrace(
            $"Сделан запрос по адресу: [{OSIntegrationApiEndPoint.Upload}]. " +
            $"Код ответа: [{(int)response.StatusCode}]. " +
            $"Тело: [{responseContent}].");
        // The success body is expected to be a JSON string holding a GUID. Stripping the quotes
        // turns "<guid>" into <guid> for Guid.Parse, which throws if what is left is not a GUID.
        var resultId = Guid.Parse(responseContent.Replace("\"", ""));
        return new UploadResponse(ResponseStatus.Success, responseContent, resultId);
    }
}
