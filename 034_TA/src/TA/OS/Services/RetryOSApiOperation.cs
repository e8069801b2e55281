/*
 * Repeats an async operation until it reports that no retry is needed. Waits grow arithmetically
 * from FirstDelay by CommonDifferenceOfDelays while they stay within MaxDelay. Example: FirstDelay
 * 1s, step 2s and MaxDelay 5s give three attempts with waits of 1s, 3s and 5s, and then the
 * fallback value is returned. If FirstDelay exceeds MaxDelay, the operation is never called.
 */
using Microsoft.Extensions.Logging;
using TA.OS.Abstractions.Interfaces.Configs;
using TA.OS.Abstractions.Interfaces.Services;

namespace TA.OS.Services;

/// <summary>
/// Стратегия повтора при работе с API ГИС ЭДО
/// </summary>
public class RetryOSApiOperation: TA.OS.Abstractions.Interfaces.Services.IRetryOSApiOperation
{
    private readonly IOSIntegrationConfig            _osIntegrationConfig;
    private readonly ILogger<RetryOSApiOperation> _logger;

    /// <inheritdoc cref="RetryOSApiOperation"/>
    public RetryOSApiOperation(ILogger<RetryOSApiOperation> logger, IOSIntegrationConfig osIntegrationConfig)
    {
        _logger       = logger;
        _osIntegrationConfig = osIntegrationConfig;
    }

    /// <inheritdoc />
    public async Task<T> RetryOperation<T>(
        Func<Task<(T, bool IsNeedRetry)>> operation, 
        T resWhenRetryNotNormalEnd,
        CancellationToken cancellationToken,
        string operationName)
    {
        var conf = _osIntegrationConfig.RetryApiOperation;
        var step = conf.FirstDelay;
        while (step <= conf.MaxDelay)
        {
            // The operation itself receives no token. Cancellation only interrupts the wait, where
            // Task.Delay throws.
            var (operationResult, needRetry) = await operation();
            if (needRetry == false)
                return operationResult;

            _logger.LogTrace($"Операция {operationName} не завершилась успехом. Ожидаем {step}.");
            await Task.Delay(step, cancellationToken);
            step += conf.CommonDifferenceOfDelays;
        }

        _logger.LogWarning($"Операция {operationName} не успела выполниться за отведенное количество повторов!");
        // Reached only after every attempt asked for a retry. The caller's fallback value is
        // returned instead of the last result.
        return resWhenRetryNotNormalEnd;
    }
}
