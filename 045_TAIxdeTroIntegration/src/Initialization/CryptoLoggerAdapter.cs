using System;
using IxdeTro.Interface.Base;
using Microsoft.Extensions.Logging;

namespace TA.IxdeTro.Integration.Initialization;

/// <summary>The crypto library's log lines into the agent's log.</summary>
public class CryptoLoggerAdapter : ICryptoLoggerAdapter
{
    private readonly ILogger<CryptoLoggerAdapter> _logger;

    public CryptoLoggerAdapter(ILogger<CryptoLoggerAdapter> logger)
    {
        _logger = logger;
    }

    public void LogError(string message) => _logger.LogError(message);
    public void LogError(Exception exception, string message) => _logger.LogError(exception, message);
    public void LogInformation(string message) => _logger.LogInformation(message);
    public void LogWarning(string message) => _logger.LogWarning(message);
    public void LogTrace(string message) => _logger.LogTrace(message);
}
