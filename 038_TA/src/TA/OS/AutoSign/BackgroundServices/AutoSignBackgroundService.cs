using Microsoft.Extensions.Hosting;
using TA.OS.AutoSign.Abstractions.Services;

namespace TA.OS.AutoSign.BackgroundServices;

/// <summary>Starts auto-sign for the saved organisations with the host and stops it with the host.</summary>
public class AutoSignBackgroundService : BackgroundService
{
    private readonly IAutoSign _autoSign;

    public AutoSignBackgroundService(IAutoSign autoSign)
    {
        _autoSign = autoSign;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        try
        {
            await _autoSign.Start(stoppingToken);
        }
        catch (OperationCanceledException)
        {
        }
    }
}
