/*
 * Pauses a caller for a random interval when the injected configuration enables it, and otherwise
 * does nothing. The constructor logs once whether delays are on. Each PerformDelay call draws a
 * new interval between the configured minimum and maximum, logs it and waits on it, honouring
 * cancellation.
 */
using Processor.Interfaces.DelayService;
using Helpers.DateTime;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Processor.DelayService;

public class DelayService : IDelayService
{
    #region Fields

    /// <summary>
    /// Объект для логирования.
    /// </summary>
    private readonly ILogger<DelayService> _logger;
    private readonly IDelayServiceConfiguration _configuration;

    #endregion

    #region Constructors

    public DelayService(ILogger<DelayService> logger, IDelayServiceConfiguration configuration)
    {
        _logger = logger;
        _configuration = configuration;
        var startLogMessage = configuration.IsActive ? "Сервис задержек активен." : "Сервис задержек неактивен.";
        logger.LogInformation(startLogMessage);
    }

    #endregion

    #region Methods

    public async Task PerformDelay(CancellationToken cancellationToken)
    {
        // An inactive configuration makes the call complete at once, with no interval drawn and
        // nothing logged.
        if (!_configuration.IsActive)
            return;

        var delayInterval = DateTimeGenerator.GenerateRandomTimeSpanInRange(_configuration.MinimumDelaySec,
            _configuration.MaximumDelaySec);

        _logger.LogInformation($"Сгенерированное время задержки для текущего вызова: {delayInterval}");

        // A cancelled token ends the wait early with a TaskCanceledException instead of a normal
        // return.
        await Task.Delay(delayInterval, cancellationToken);
    }

    #endregion
}
