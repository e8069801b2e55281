using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using StatInfo.Interfaces.Configurations;
using StatInfo.Interfaces.Enums;
using StatInfo.Interfaces.MethodStatistics;
using StatInfo.Interfaces.Services;
using StatSender.Interfaces;
using TA.Services.Interfaces.Http;
using TA.Services.Interfaces.Http.Enums;

namespace StatInfo.Services;

/// <inheritdoc />
public class StatisticsSendWayCommonActions : IStatisticsSendWayCommonActions
{
    private readonly ILogger<StatisticsSendWayCommonActions> _logger;
    private readonly IMethodStatistics _methodStatistics;
    private readonly IStatisticsSaver _statisticsSaver;
    private readonly IMainConfiguration _mainConfiguration;
    private readonly IHttpClientCreator _httpClientCreator;

    public StatisticsSendWayCommonActions(ILogger<StatisticsSendWayCommonActions> logger, IMethodStatistics methodStatistics,
        IStatisticsSaver statisticsSaver, IMainConfiguration mainConfiguration, IHttpClientCreator httpClientCreator)
    {
        _logger = logger;
        _methodStatistics = methodStatistics;
        _statisticsSaver = statisticsSaver;
        _mainConfiguration = mainConfiguration;
        _httpClientCreator = httpClientCreator;
    }

    public bool IsMethodStatisticsOnlySucceeded()
    {
        return _methodStatistics.Values.SelectMany(q => q.Values).All(q => q.CallResultType == MethodCallResultType.Success);
    }

    public async Task SaveOrSend(IStatData statData, CancellationToken stoppingToken)
    {
        try
        {
            using var client = _httpClientCreator.Create(HttpClientType.Statistics);
            using var res = await client.PostAsync(_mainConfiguration.ServerAddress,
                new StringContent(statData.ToXml(), Encoding.UTF8, "application/xml"), stoppingToken);
            res.EnsureSuccessStatusCode();
            _logger.LogInformation("Статистика отправлена");
            _methodStatistics.Clear();
            _methodStatistics.LastCheckDateTime = DateTime.Now;
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
        {
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Не удалось отправить статистику, она сохранена до следующей отправки");
        }

        _statisticsSaver.SaveMethodStatistics();
    }
}
