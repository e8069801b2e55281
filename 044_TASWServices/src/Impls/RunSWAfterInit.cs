/*
 * Decides at agent startup whether to reopen the installer page. It compares the stored time of
 * the previous agent start with the machine's boot time, which it derives from the tick counter.
 * Run opens a scope for the temp-data storage adapter and reads the previous start and the saved
 * launch arguments. When they qualify, it calls LaunchSw to open the installation service URL. On
 * every path the current start time is written back, so the next Run compares against this launch.
 */
using System;
using System.Globalization;
using Helpers;
using Microsoft.Extensions.Logging;
using TA.Constants;
using TA.Services.Interfaces.ServiceProviderAdapter;
using TA.Services.Interfaces.Support;
using TA.SW.Abstractions.Configurations;
using TA.SW.Abstractions.Services;

namespace TA.SW.Services.Impls;

/// <inheritdoc />
public class RunSWAfterInit : IRunSWAfterInit
{
    private readonly IServiceProviderAdapter _serviceProviderAdapter;
    private readonly ISwConfiguration        _swConfiguration;
    private readonly ILogger<RunSWAfterInit> _logger;

    /// <summary>
    ///     Ctor
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="swConfiguration"></param>
    /// <param name="serviceProviderAdapter"></param>
    public RunSWAfterInit(ILogger<RunSWAfterInit> logger, ISwConfiguration swConfiguration,
        IServiceProviderAdapter      serviceProviderAdapter)
    {
        _logger             = logger;
        _swConfiguration    = swConfiguration;
        _serviceProviderAdapter = serviceProviderAdapter;
    }

    /// <inheritdoc />
    public void Run()
    {
        // Taken once, before the scope, so the restart check and the stored start time use the
        // same instant.
        var now = DateTime.Now;
        _serviceProviderAdapter.MakeScopeOperation<ITempDataStorageAdapter>(storageAdapter =>
        {
            try
            {
                // When no previous start is stored, as on a first run, the restart check is
                // skipped and saved arguments alone trigger a launch.
                if (storageAdapter.TryGetValue(TempDataStorage.Keys.LastAgentStartup, out string? lastStartupString))
                {
                    // Parsed with the current culture, matching how AppendAgentStartTime writes
                    // it; if the culture changes between runs this can throw, and the finally
                    // block still overwrites the value.
                    var lastStartup = DateTime.Parse(lastStartupString, CultureInfo.CurrentCulture);
                    if (SystemRestartedSinceLastAgentLaunch(lastStartup, now)
                        && storageAdapter.TryGetValue(TempDataStorage.Keys.AfterStartMnArguments,
                            out string? swLaunchParams))
                    {
                        LaunchSw(swLaunchParams, storageAdapter, now);
                        return;
                    }

                    _logger.LogInformation("Не будем искать и запускать МН, так как не было рестарта системы.");
                }
                else if (storageAdapter.TryGetValue(TempDataStorage.Keys.AfterStartMnArguments,
                    out string? resetLaunchSwParams))
                {
                    LaunchSw(resetLaunchSwParams, storageAdapter, now);
                    return;
                }
            }
            finally
            {
                // Runs on every path, including the early returns after a launch and a parse
                // failure.
                AppendAgentStartTime(storageAdapter, now);
            }

            _logger.LogTrace("Запускать МН после рестарта не нужно");
        });
    }

    private void LaunchSw(string swLaunchParams, ITempDataStorageAdapter storageAdapter, DateTime now)
    {
        _logger.LogInformation("Запускаем МН с параметрами [" + swLaunchParams + "]");
        // The stored arguments are appended to the configured base URL exactly as stored, with no
        // separator added.
        ExplorerOperator.OpenUrl(_swConfiguration.InstallationServiceUrl + swLaunchParams);
    }

    private static void AppendAgentStartTime(ITempDataStorageAdapter storageAdapter, DateTime startTime)
    {
        // Any existing entry is removed first, then the new timestamp is appended under the same
        // key.
        if (storageAdapter.CheckKeyExist(TempDataStorage.Keys.LastAgentStartup))
        {
            storageAdapter.DeleteKey(TempDataStorage.Keys.LastAgentStartup);
        }

        storageAdapter.AppendNewOneTimeAccessData(
            TempDataStorage.Keys.LastAgentStartup,
            startTime.ToString(CultureInfo.CurrentCulture)
        );
    }

    private static bool SystemRestartedSinceLastAgentLaunch(DateTime lastAgentStartup, DateTime now)
    {
        // Boot time is now minus the milliseconds since boot: at 10:00 with a tick count of
        // 3,600,000 the boot was at 09:00, so a stored start of 08:30 counts as a restart and
        // 09:30 does not.
        var bootTime = now.Subtract(TimeSpan.FromMilliseconds(Environment.TickCount64));
        return lastAgentStartup < bootTime;
    }
}
