using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.DataCollect;

namespace TA.Services.DataCollect.Logs;

/// <summary>
/// The Log folder of the terminal (master) agent, found through its install path.
/// </summary>
public class TerminalLogsCollector : ISpecificDataCollector
{
    private readonly ILogger<TerminalLogsCollector> _logger;
    private readonly ICommonTerminalCollector _commonTerminalCollector;

    public TerminalLogsCollector(ILogger<TerminalLogsCollector> logger, ICommonTerminalCollector commonTerminalCollector)
    {
        _logger = logger;
        _commonTerminalCollector = commonTerminalCollector;
    }

    public bool NeedCollect => true;
    public string OutputDirName => "Terminal";
    public string OutputFileName => "TA_Terminal.Log.zip";

    public async Task<Stream?> TryCollect()
    {
        var installPath = await _commonTerminalCollector.GetTerminalAgentInstallPath();
        if (string.IsNullOrEmpty(installPath))
        {
            _logger.LogWarning("Терминальный ТА не найден, его логи собраны не будут");
            return null;
        }

        var logsDir = new DirectoryInfo(Path.Combine(installPath, "Log"));
        if (!logsDir.Exists)
        {
            _logger.LogWarning("Не найдена директория с логами терминального ТА: [" + logsDir.FullName + "]");
            return null;
        }

        return await LogsCollector.ZipDirectory(_logger, logsDir, null);
    }
}
