/*
 * Finds the terminal agent's install directory, first through the master agent API and otherwise
 * by checking a fixed default folder. It returns an empty string when neither gives a path.
 */
using Helpers.SystemInfo;
using MasterAgentIntegration.Interface;
using Microsoft.Extensions.Logging;
using TA.Constants.Ports;
using TA.Services.Interfaces.DataCollect;

namespace TA.Services.DataCollect.Terminal;

public class CommonTerminalCollector : ICommonTerminalCollector
{
    private readonly ILogger<CommonTerminalCollector> _logger;
    private readonly IMasterAgentOperation _masterAgentOperation;

    public CommonTerminalCollector(ILogger<CommonTerminalCollector> logger, IMasterAgentOperation masterAgentOperation)
    {
        _logger = logger;
        _masterAgentOperation = masterAgentOperation;
    }

    public async Task<string> GetTerminalAgentInstallPath()
    {
        var masterAgentPath = string.Empty;
        _logger.LogInformation("Проверяем, запущен ли терминальный ТА");
        // The API is queried only when the helper does not report the terminal ports as available.
        // The other terminal collectors treat that state as the agent running.
        if (!TcpPortHelper.CheckPortIsAvailable(TerminalDefaultPorts.DefaultHttpPort,
                TerminalDefaultPorts.DefaultHttpsPort))
        {
            _logger.LogInformation("Обращаемся к API для получения информации о пути установки");
            var installPath = await _masterAgentOperation.GetInstallPath();
            masterAgentPath = installPath;
        }

        if (string.IsNullOrEmpty(masterAgentPath))
        {
            _logger.LogInformation("Проверяем существование терминального TA по стандартному пути");
            // On a 64-bit OS the agent is looked for under Program Files (x86); on a 32-bit OS it
            // is looked for under Program Files.
            var defaultPath = Environment.Is64BitOperatingSystem ? "C:\\Program Files (x86)\\Jalmevo\\JalmevoTerminalAgent" : "C:\\Program Files\\Jalmevo\\JalmevoTerminalAgent";
            if (Directory.Exists(defaultPath))
            {
                masterAgentPath = defaultPath;
            }
        }

        return masterAgentPath;
    }
}
