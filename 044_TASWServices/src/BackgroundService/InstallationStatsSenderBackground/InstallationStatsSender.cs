using System.Net.Http.Json;
using BelsaNia.Interfaces.SystemInfo;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.Http.Enums;
using TA.SW.Abstractions.Configurations;
using TA.SW.Abstractions.Services.Common;

namespace TA.SW.Services.BackgroundService.InstallationStatsSenderBackground;

/// <summary>
/// Once at start: when the installer left its id in the home folder ("&lt;id&gt;.source"), tells the
/// installation service which installer set up which version. IdSourceFileWorker moves the id into
/// the version folder, so a later start sends nothing.
/// </summary>
public class InstallationStatsSender : Microsoft.Extensions.Hosting.BackgroundService
{
    private readonly ILogger<InstallationStatsSender> _logger;
    private readonly IIdSourceFileWorker _idSourceFileWorker;
    private readonly ISwConfiguration _swConfiguration;
    private readonly IHttpClientCreator _httpClientCreator;
    private readonly IAgentVersionInfo _agentVersionInfo;

    public InstallationStatsSender(ILogger<InstallationStatsSender> logger, IIdSourceFileWorker idSourceFileWorker,
        ISwConfiguration swConfiguration, IHttpClientCreator httpClientCreator, IAgentVersionInfo agentVersionInfo)
    {
        _logger = logger;
        _idSourceFileWorker = idSourceFileWorker;
        _swConfiguration = swConfiguration;
        _httpClientCreator = httpClientCreator;
        _agentVersionInfo = agentVersionInfo;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        try
        {
            var source = _idSourceFileWorker.GetActualIdFromHomeDir();
            if (source == null)
            {
                _logger.LogInformation("Id инсталлятора в домашней папке не найден, статистику установки не отправляем");
                return;
            }

            using var client = _httpClientCreator.Create(HttpClientType.Statistics);
            using var response = await client.PostAsJsonAsync(
                _swConfiguration.InstallationServiceUrlBackend + _swConfiguration.LogStatsUrlPath,
                new { InstallerId = source.Id, source.IsRestart, Version = _agentVersionInfo.CurrentVersion }, stoppingToken);
            response.EnsureSuccessStatusCode();
            _logger.LogInformation($"Статистика установки отправлена. Id инсталлятора [{source.Id}]");
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
        {
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Не удалось отправить статистику установки");
        }
    }
}
