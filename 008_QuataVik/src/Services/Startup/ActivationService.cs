/*
 * Routes startup activations to the startup coordinator, whether they arrive as a prepared
 * request, raw args or a single protocol URI, and drops any protocol URI that repeats the previous
 * one within 750 ms. All three entry points share one last-seen URI and timestamp under a lock, so
 * the same URI arriving first through args and then as a protocol activation counts as a
 * duplicate. Each skip increments a counter stored in app config and logs it. Direct protocol
 * activations can also record scheme args on the shared activation context before the coordinator
 * runs.
 */
using System.Diagnostics;
using NLog;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Startup;

internal sealed class ActivationService : IActivationService
{
    /// <summary>
    /// TimeSpan ticks are 100 ns, so the window is 10,000 × 750 = 7,500,000 ticks; the stopwatch
    /// timestamp is converted to the same unit before comparing.
    /// </summary>
    private const long ProtocolDedupWindowTicks = TimeSpan.TicksPerMillisecond * 750;

    private readonly IStartupCoordinator _startupCoordinator;
    private readonly IAppSettings _appSettings;
    private readonly IAppConfig _appConfig;
    private readonly IActivationContext _activationContext;

    /// <summary>
    /// Locks the last URI and its time together, so the compare and update in
    /// ShouldSkipDuplicateProtocol happen as one step under concurrent activations.
    /// </summary>
    private readonly object _protocolGate = new();
    private readonly FastLog _logger = FastLog.Wrap(LogManager.GetCurrentClassLogger());
    private long _lastProtocolAtTicks;
    private string _lastProtocolUri = string.Empty;

    public ActivationService(
        IStartupCoordinator startupCoordinator,
        IAppSettings appSettings,
        IAppConfig appConfig,
        IActivationContext activationContext)
    {
        _startupCoordinator = startupCoordinator;
        _appSettings = appSettings;
        _appConfig = appConfig;
        _activationContext = activationContext;
    }

    public Task DispatchAsync(StartupRequest request, CancellationToken token) =>
        DispatchRequestAsync(request, token);

    public Task DispatchArgsAsync(string[] args, ActivationSource source, CancellationToken token) =>
        DispatchArgsCoreAsync(args, source, token);

    public Task DispatchProtocolAsync(
        string uri,
        ActivationSource source,
        bool markLegacy,
        bool isMacOs,
        CancellationToken token)
    {
        // Incomplete URIs return before dedup, so they never replace the last-seen URI and cannot
        // cause the next valid activation to be skipped.
        if (!StartupHelpers.HasRunnableCommand(uri))
        {
            _logger.Warn(
                "Ignoring incomplete protocol activation. Source={Source}",
                source);
            return Task.CompletedTask;
        }

        if (ShouldSkipDuplicateProtocol(uri))
        {
            RecordProtocolDedupSkip(source, "protocol");
            return Task.CompletedTask;
        }

        // Stored args are the process path plus the URI with spaces encoded, e.g. "a b" becomes
        // "a%20b"; the request built below still carries the raw URI.
        if (markLegacy)
        {
            _activationContext.UriSchemeArgs = [
                Environment.ProcessPath ??
                "FAKE_PATH",
                uri.Replace(" ", "%20"),
            ];
            if (isMacOs)
            {
                _activationContext.MacOsSchemeTriggered = true;
            }
        }
        else if (source == ActivationSource.ForwardedArgs && _appSettings.GetLocal().RunAsDaemon)
        {
            // Forwarded args in daemon mode record the same scheme args but leave the macOS flag
            // untouched.
            _activationContext.UriSchemeArgs = [
                Environment.ProcessPath ??
                "FAKE_PATH",
                uri.Replace(" ", "%20"),
            ];
        }

        var request = CreateProtocolRequest(uri, source);
        return _startupCoordinator.RunAsync(request, token);
    }

    private Task DispatchRequestAsync(StartupRequest request, CancellationToken token)
    {
        var protocolUri = request.ProtocolUri;
        if (string.IsNullOrWhiteSpace(protocolUri))
        {
            // With no explicit URI, the first arg accepted by IsTorterexUri is used only for
            // dedup; the request itself is forwarded unchanged.
            protocolUri = request.Args == null
                ? null
                : Array.Find(request.Args, StartupHelpers.IsTorterexUri);
        }

        if (!string.IsNullOrWhiteSpace(protocolUri) &&
            ShouldSkipDuplicateProtocol(protocolUri))
        {
            RecordProtocolDedupSkip(request.Source, "startup-request");
            return Task.CompletedTask;
        }

        return _startupCoordinator.RunAsync(request, token);
    }

    private Task DispatchArgsCoreAsync(string[] args, ActivationSource source, CancellationToken token)
    {
        // When no arg matches, Array.Find yields null, dedup is skipped and ProtocolUri stays null
        // on the request.
        var protocolUri = Array.Find(args, StartupHelpers.IsTorterexUri);
        if (!string.IsNullOrWhiteSpace(protocolUri) &&
            ShouldSkipDuplicateProtocol(protocolUri))
        {
            RecordProtocolDedupSkip(source, "args");
            return Task.CompletedTask;
        }

        var request = new StartupRequest(args, source)
        {
            ProtocolUri = protocolUri,
        };
        return _startupCoordinator.RunAsync(request, token);
    }

    /// <summary>
    /// Daemon mode puts "--daemon" between the path and the URI and forces the Daemon mode;
    /// otherwise ModeOverride stays null.
    /// </summary>
    private StartupRequest CreateProtocolRequest(string uri, ActivationSource source)
    {
        var isDaemonMode = _appSettings.GetLocal().RunAsDaemon;

        return new StartupRequest(
            isDaemonMode
                ? [Environment.ProcessPath ?? "FAKE_PATH", "--daemon", uri]
                : [Environment.ProcessPath ?? "FAKE_PATH", uri],
            source)
        {
            ProtocolUri = uri,
            ModeOverride = isDaemonMode ? AppMode.Daemon : null,
        };
    }

    /// <summary>
    /// The URI and time are stored on every call, including skipped ones, so repeats arriving less
    /// than 750 ms apart keep being skipped as the window slides. Matching ignores case and
    /// surrounding whitespace.
    /// </summary>
    private bool ShouldSkipDuplicateProtocol(string uri)
    {
        var normalizedUri = uri.Trim();
        if (string.IsNullOrWhiteSpace(normalizedUri))
        {
            return false;
        }

        // Scales stopwatch counts to TimeSpan ticks; at a frequency of 10,000,000 per second the
        // factor is 1.
        var now = (long)(Stopwatch.GetTimestamp() * ((double)TimeSpan.TicksPerSecond / Stopwatch.Frequency));
        lock (_protocolGate)
        {
            var shouldSkip =
                string.Equals(_lastProtocolUri, normalizedUri, StringComparison.OrdinalIgnoreCase) &&
                now - _lastProtocolAtTicks <= ProtocolDedupWindowTicks;
            _lastProtocolUri = normalizedUri;
            _lastProtocolAtTicks = now;
            return shouldSkip;
        }
    }

    private void RecordProtocolDedupSkip(ActivationSource source, string route)
    {
        // The total lives in app config under Health:Lifecycle, so each skip writes the stored
        // value plus one.
        var count = _appConfig.Get<int>("Health:Lifecycle:ProtocolDedupSkippedTotal") + 1;
        _appConfig.Set("Health:Lifecycle:ProtocolDedupSkippedTotal", count);
        _logger.Info(
            "event=activation.dedup.skip source={Source} route={Route} total={Total}",
            source,
            route,
            count);
    }
}
