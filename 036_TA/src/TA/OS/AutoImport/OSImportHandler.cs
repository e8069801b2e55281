using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Exceptions;
using TA.OS.AutoImport.Abstractions.Interfaces;
using TA.OS.AutoImport.Abstractions.Interfaces.Api;
using TA.OS.AutoImport.Abstractions.Interfaces.Configs;
using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;
using TA.OS.AutoImport.Abstractions.Models.OsImportHandler;
using TA.OS.AutoImport.Abstractions.Models.Parameters;
using TA.OS.AutoImport.Abstractions.Models.Responses;
using TA.OS.AutoImport.Configs;

namespace TA.OS.AutoImport;

/// <summary>
/// The steps of a file's import with the organisation's access token: a refused token is renewed
/// once and the call repeated; refused again, the organisation has to sign in again
/// (<see cref="AuthFailedException"/>). Files above MaxIndivisibleFileSize go up in ChunkSize pieces.
/// </summary>
public class OSImportHandler : IOSImportHandler
{
    private readonly IOSApiWorker _apiWorker;
    private readonly IOSAutoImportConfig _config;
    private readonly IImportDraftAsyncChecksConfig _checksConfig;
    private readonly ILogger<OSImportHandler> _logger;

    public OSImportHandler(IOSApiWorker apiWorker, IOSAutoImportConfig config, IConfiguration configuration,
        ILogger<OSImportHandler> logger)
    {
        _apiWorker = apiWorker;
        _config = config;
        _checksConfig = new ImportDraftAsyncChecksConfig(configuration.GetSection("OSAutoImportConfig:ImportDraftAsyncChecks"));
        _logger = logger;
    }

    public async Task<UploadResult> Upload(Stream content, string fileName, IOSImportParams importParams,
        CancellationToken cancellationToken)
    {
        if (content.Length <= _config.MaxIndivisibleFileSize)
        {
            var response = await WithAuth(importParams,
                token => _apiWorker.UploadFile(content, fileName, token, cancellationToken), cancellationToken);
            return new UploadResult(ToOperationResult(response), response.Id);
        }

        var id = Guid.NewGuid();
        var buffer = new byte[_config.ChunkSize];
        UploadResponse chunkResponse = null;
        content.Position = 0;
        for (var index = 1; content.Position < content.Length; index++)
        {
            var read = await content.ReadAtLeastAsync(buffer, buffer.Length, false, cancellationToken);
            using var chunk = new MemoryStream(buffer, 0, read);
            var chunkParams = new ChunkParams
            {
                Id = id, Index = index, Content = chunk, CommonFileSize = content.Length, FileName = fileName
            };
            chunkResponse = await WithAuth(importParams,
                token => _apiWorker.UploadChunk(chunkParams, token, cancellationToken), cancellationToken);
            if (ToOperationResult(chunkResponse) != OperationResult.Success)
            {
                break;
            }
        }

        return new UploadResult(ToOperationResult(chunkResponse), chunkResponse.Id);
    }

    public async Task<OperationResult> ImportDraftAsync(Guid fileId, IOSImportParams importParams,
        CancellationToken cancellationToken)
    {
        var response = await WithAuth(importParams,
            token => _apiWorker.ImportDraftAsync(fileId, token, cancellationToken), cancellationToken);
        return ToOperationResult(response);
    }

    public async Task<OperationResult> CheckImportDraftStatus(Guid fileId, IOSImportParams importParams,
        CancellationToken cancellationToken)
    {
        // The draft is filled on the server: its status is asked after FirstDelay, then at delays
        // longer each time by CommonDifferenceOfDelays; still in progress after Count checks, the
        // file is tried later.
        for (var i = 0; i < _checksConfig.Count; i++)
        {
            await Task.Delay(_checksConfig.FirstDelay + i * _checksConfig.CommonDifferenceOfDelays, cancellationToken);
            var response = await WithAuth(importParams,
                token => _apiWorker.CheckImportStatus(fileId, token, cancellationToken), cancellationToken);
            var result = ToOperationResult(response);
            if (result != OperationResult.Success)
            {
                return result;
            }

            switch (response.StatusInfo?.Status)
            {
                case ImportStatus.Success:
                    return OperationResult.Success;
                case ImportStatus.Error:
                    _logger.LogWarning($"Импорт файла с id [{fileId}] завершился ошибкой: [{response.StatusInfo.Message}]");
                    return OperationResult.Error;
            }
        }

        return OperationResult.TryLater;
    }

    private async Task<T> WithAuth<T>(IOSImportParams importParams, Func<string, Task<T>> call,
        CancellationToken cancellationToken) where T : CommonResponse
    {
        var response = await call(await importParams.AuthToken);
        if (!IsAuthError(response))
        {
            return response;
        }

        _logger.LogInformation($"Токен организации [{importParams.OrgId}] не принят, обновим его и повторим запрос");
        await importParams.UpdateAuthToken(cancellationToken);
        response = await call(await importParams.AuthToken);
        if (IsAuthError(response))
        {
            throw new AuthFailedException($"Обновлённый токен организации [{importParams.OrgId}] не принят: [{response.ServerResponse}]",
                importParams.OrgId);
        }

        return response;
    }

    private static bool IsAuthError(CommonResponse response) =>
        response.Status is ResponseStatus.AuthError or ResponseStatus.UnAuthorize;

    /// <summary>A refused file (4xx) is an error; a server error is tried later.</summary>
    private static OperationResult ToOperationResult(CommonResponse response) => response.Status switch
    {
        ResponseStatus.Success or ResponseStatus.OK => OperationResult.Success,
        ResponseStatus.ServerError => OperationResult.TryLater,
        _ => OperationResult.Error
    };
}
