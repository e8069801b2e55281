using System.IO.Compression;
using Helpers.FileSystem;
using Microsoft.Extensions.Logging;
using BelsaNia.Interfaces.SystemInfo;
using TA.Services.Interfaces.DataCollect;

namespace TA.Services.DataCollect.Logs;

/// <summary>
/// The current version's Log folder as one zip; RequestTrace goes in only when asked.
/// </summary>
public class LogsCollector : ILogParamDataCollector
{
    private readonly ILogger<LogsCollector> _logger;
    private readonly ICommonInfo _commonInfo;
    private bool _includeRequestTraceLogs;

    public LogsCollector(ILogger<LogsCollector> logger, ICommonInfo commonInfo)
    {
        _logger = logger;
        _commonInfo = commonInfo;
    }

    public bool NeedCollect => true;
    public string OutputDirName => "Logs";
    public string OutputFileName => "BelsaNia.Log.zip";

    public void InitAdditionalParam(bool includeRequestTraceLogs)
    {
        _includeRequestTraceLogs = includeRequestTraceLogs;
    }

    public async Task<Stream?> TryCollect()
    {
        var logsDir = new DirectoryInfo(Path.Combine(_commonInfo.ExecutableFolder, "Log"));
        if (!logsDir.Exists)
        {
            _logger.LogWarning("Не найдена директория с логами: [" + logsDir.FullName + "]");
            return null;
        }

        return await ZipDirectory(_logger, logsDir, _includeRequestTraceLogs ? null : new[] { "RequestTrace" });
    }

    internal static async Task<Stream?> ZipDirectory(ILogger logger, DirectoryInfo dir, string[] excludeSubDirNames)
    {
        MemoryStream? ms = null;
        try
        {
            logger.LogInformation("Архивируем логи из [" + dir.FullName + "]");
            ms = new MemoryStream();
            using (var archive = new ZipArchive(ms, ZipArchiveMode.Create, leaveOpen: true))
            {
                archive.CreateEntryFromDirectory(dir, string.Empty, excludeSubDirNames);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Ошибка архивирования логов из [" + dir.FullName + "]");
            if (ms != null)
            {
                await ms.DisposeAsync();
            }
            return null;
        }

        return ms;
    }
}
