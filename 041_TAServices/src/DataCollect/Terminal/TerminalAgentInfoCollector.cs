/*
 * Builds a JSON record of the terminal agent's install folder and version, taken from the shared
 * install-path lookup and the master agent API. It returns the record as a memory stream, archived
 * as terminal_info.json.
 */
using Helpers.Serializations;
using Helpers.SystemInfo;
using MasterAgentIntegration.Interface;
using Microsoft.Extensions.Logging;
using TA.Constants.Ports;
using TA.Services.Interfaces.DataCollect;
using TA.Services.Models.DataCollect.Terminal;

namespace TA.Services.DataCollect.Terminal;

public class TerminalAgentInfoCollector : ISpecificDataCollector
{
    private readonly ILogger<TerminalAgentInfoCollector> _logger;
    private readonly IMasterAgentOperation _masterAgentOperation;
    private readonly ICommonTerminalCollector _commonTerminalCollector;

    public TerminalAgentInfoCollector(ILogger<TerminalAgentInfoCollector> logger,
        IMasterAgentOperation masterAgentOperation, ICommonTerminalCollector commonTerminalCollector)
    {
        _logger = logger;
        _masterAgentOperation = masterAgentOperation;
        _commonTerminalCollector = commonTerminalCollector;
    }

    public bool NeedCollect => true;
    public string OutputDirName => "Data";
    public string OutputFileName => "terminal_info.json";
    /// <summary>
    /// A null info object means the agent was found not running. In that case the method returns
    /// null before any stream is created, so there is nothing to dispose.
    /// </summary>
    public async Task<Stream?> TryCollect()
    {
        MemoryStream? ms = null;
        try
        {
            _logger.LogInformation("Начинаем сбор информации о терминальном ТА");
            var terminalInfo = await GetTerminalAgentInfo();
            if (terminalInfo == null)
            {
                return null;
            }
            
            ms = new MemoryStream();
            // leaveOpen keeps the memory stream usable after serialization, because the stream is
            // returned to the caller and copied into the archive.
            SerializationHelpers.JsonSerializeStream(terminalInfo, ms, leaveOpen: true);
            _logger.LogInformation("Информация о терминальном ТА успешно собрана");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка сбора информации о терминальном ТА");
            if (ms != null)
            {
                await ms.DisposeAsync();
            }
            return null;
        }

        return ms;
    }

    private async Task<TerminalInfo?> GetTerminalAgentInfo()
    {
        _logger.LogInformation("Проверяем, запущен ли терминальный ТА");
        // The API calls are made only after this check passes. When the agent is not running, this
        // file is left out of the archive.
        if (TcpPortHelper.CheckPortIsAvailable(TerminalDefaultPorts.DefaultHttpPort,
                TerminalDefaultPorts.DefaultHttpsPort))
        {
            _logger.LogWarning("Терминальный ТА не запущен. Сбор информации осуществляться не будет.");
            return null;
        }

        // The path can be an empty string when neither the API nor the default folder yields one.
        // It is stored as it is.
        var masterAgentPath = await _commonTerminalCollector.GetTerminalAgentInstallPath();

        _logger.LogInformation("Обращаемся к API для получения информации о версии терминального агента");
        var masterAgentVersion = await _masterAgentOperation.GetMasterAgentVersion();

        return new TerminalInfo
        {
            PathToFolder = masterAgentPath,
            Version = masterAgentVersion
        };
    }
}
