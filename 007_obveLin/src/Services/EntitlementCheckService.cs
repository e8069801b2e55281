/*
 * Runs a background loop that periodically checks whether the installed license or per-bucket
 * entitlements still cover each enabled mount, and unmounts or warns when they do not. Start
 * launches the loop, which waits one interval, then runs the check; CheckEntitlements runs the
 * same check on demand. A semaphore keeps the periodic and on-demand checks from overlapping. The
 * mount list is read through the UI dispatcher, while unmounting happens off it. Dispose cancels
 * the shared token source and releases it only after the loop has finished.
 */
using obveLin.Models;
using obveLin.Util;

namespace obveLin.Services;

public sealed class EntitlementCheckService : IDisposable
{
    private readonly IQuaronexManagerInterop _quaronexManagerInterop;
    private readonly IQuaronexMountService _quaronexMountService;
    private readonly TimeSpan _checkInterval;
    private readonly Action<string, string> _showWarning;
    private readonly Func<Action, Task> _dispatchToUI;
    /// <summary>
    /// Allows one entitlement check at a time, whether it was started by the loop or by a caller.
    /// </summary>
    private readonly SemaphoreSlim _checkGuard = new(1, 1);
    /// <summary>
    /// Guards _cts, _runLoopTask and _disposed, which Start, CheckEntitlements and Dispose touch
    /// from different threads.
    /// </summary>
    private readonly object _lock = new();

    /// <summary>
    /// Created once in the constructor and cancelled by Dispose; its token is shared by the loop
    /// and by every on-demand check.
    /// </summary>
    private CancellationTokenSource? _cts;
    private Task? _runLoopTask;
    private bool _disposed;

    public EntitlementCheckService(
        IQuaronexManagerInterop quaronexManagerInterop,
        IQuaronexMountService quaronexMountService,
        TimeSpan? checkInterval = null,
        Action<string, string>? showWarning = null,
        Func<Action, Task>? dispatchToUI = null)
    {
        _quaronexManagerInterop = quaronexManagerInterop;
        _quaronexMountService = quaronexMountService;
        // Defaults apply only when an argument is null: a four-hour interval, a tray warning, and
        // dispatch to the Avalonia UI thread, so callers can replace any of them.
        _checkInterval = checkInterval ?? TimeSpan.FromHours(4);
        _showWarning = showWarning ?? ((title, message) => TrayNotifications.ShowWarning(title, message, 8));
        _dispatchToUI = dispatchToUI ?? (async action => await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(action));
        _cts = new CancellationTokenSource();
    }

    public void Start()
    {
        CancellationToken token;
        lock (_lock)
        {
            // Start is idempotent: a second call, or a call after Dispose, does nothing, so only
            // one loop exists per instance.
            if (_disposed || _runLoopTask != null)
                return;

            token = _cts!.Token;
            _runLoopTask = Task.Run(async () => await RunLoop(token), token);
        }
        Log("EntitlementCheckService started.");
    }

    private async Task RunLoop(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            try
            {
                // The delay comes before the check, so with the default interval the first
                // automatic check runs four hours after Start; cancellation during the wait ends
                // the loop.
                await Task.Delay(_checkInterval, token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                break;
            }

            try
            {
                await RunCheckEntitlements(token).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // A failed check is logged and the loop carries on to the next interval, so one
                // error does not stop periodic checking.
                Log($"EntitlementCheckService error during check: {ex}", Microsoft.Extensions.Logging.LogLevel.Error);
            }
        }
    }

    public async Task CheckEntitlements()
    {
        CancellationToken token;
        lock (_lock)
        {
            // Throws once Dispose has run; the token is read under the lock so it cannot belong to
            // an already-released source.
            ObjectDisposedException.ThrowIf(_disposed, this);
            token = _cts!.Token;
        }
        await RunCheckEntitlements(token).ConfigureAwait(false);
    }

    private async Task RunCheckEntitlements(CancellationToken token)
    {
        // Waits for any running check to finish; if the token is cancelled while waiting,
        // OperationCanceledException is thrown and the semaphore is not taken.
        await _checkGuard.WaitAsync(token).ConfigureAwait(false);
        try
        {
            await CheckEntitlementsCore(token).ConfigureAwait(false);
        }
        finally
        {
            // Released in finally so a throwing check cannot block all later checks.
            _checkGuard.Release();
        }
    }

    private async Task CheckEntitlementsCore(CancellationToken token)
    {
        Log("EntitlementCheckService: running periodic entitlement check.");

        CredentialsListing? credentials = null;
        List<QuaronexMount>? mounts = null;

        _quaronexManagerInterop.ReReadInstalledLicense();
        License license = _quaronexManagerInterop.InstalledLicense;

        // Credentials are reloaded only when the global license is invalid, because only the
        // per-bucket path below needs them.
        if (!license.Valid)
        {
            _quaronexManagerInterop.ReReadCredentialsAndPairings();
            credentials = _quaronexManagerInterop.CredentialsListing;
        }

        if (license.Valid)
        {
            Log("EntitlementCheckService: global license is valid, skipping per-bucket check.", Microsoft.Extensions.Logging.LogLevel.Debug);
            return;
        }

        // The mounts configuration is read on the UI thread, and the list is copied so that later
        // changes do not affect the loop; mounts that are disabled or mid-operation are skipped.
        await _dispatchToUI(() =>
            mounts = _quaronexMountService.MountsConfig.Mounts
                .Where(m => m.Enabled && !m.InProgress)
                .ToList());

        foreach (QuaronexMount mount in mounts!)
        {
            // Cancellation is checked per mount, so Dispose stops the sweep between mounts rather
            // than partway through one.
            if (token.IsCancellationRequested)
                return;

            try
            {
                // Null when the mount has no provider filter; otherwise the set of its provider
                // names, compared ordinally.
                HashSet<string>? allowedProviders = mount.FilteredBuckets.Count > 0
                    ? mount.FilteredBuckets.Select(p => p.ProviderName).ToHashSet(StringComparer.Ordinal)
                    : null;

                // Providers whose filter lists explicit buckets. For example, a filter of A:[x,y]
                // and B:[] yields allowedProviders {A,B} and this map {A:{x,y}}. Duplicate
                // provider names make ToDictionary throw, and the catch at the end of the loop
                // logs that.
                Dictionary<string, HashSet<string>> originalBucketNames = mount.FilteredBuckets
                    .Where(p => p.Buckets.Count > 0)
                    .ToDictionary(
                        p => p.ProviderName,
                        p => p.Buckets.Select(b => b.Name).ToHashSet(StringComparer.Ordinal),
                        StringComparer.Ordinal);

                List<ProviderBucketPairs> allFiltered = QuaronexManagerInterop.GenerateBucketsFilterForCloudRoot(
                    license, credentials, mount.CloudRootProtocolStyle, allowedProviders);

                // Narrows the freshly generated buckets back to the mount's own choice. With the
                // example above, A keeps only x and y while B keeps every bucket returned; with no
                // explicit lists, all buckets are kept.
                List<BucketInfo> bucketsInCloudRoot = originalBucketNames.Count > 0
                    ? allFiltered.SelectMany(p => !originalBucketNames.TryGetValue(p.ProviderName, out HashSet<string>? names)
                        ? p.Buckets
                        : p.Buckets.Where(b => names.Contains(b.Name))).ToList()
                    : allFiltered.SelectMany(p => p.Buckets).ToList();

                // A mount with nothing to evaluate is left alone rather than treated as having
                // lost everything.
                if (bucketsInCloudRoot.Count == 0)
                    continue;

            List<BucketInfo> mountable = bucketsInCloudRoot.Where(b => b.CanMount)
                .ToList();
            List<BucketInfo> nonMountable = bucketsInCloudRoot.Where(b => !b.CanMount)
                .ToList();

            // When every non-mountable bucket carries a license-check error, the state is treated
            // as a failed check rather than a lost entitlement, and nothing is unmounted. A mix of
            // errored and error-free buckets still falls through.
            if (nonMountable.Count > 0 && nonMountable.All(b => !string.IsNullOrEmpty(b.LicenseCheckError)))
            {
                Log($"EntitlementCheckService: mount '{mount.MountName}' has license check errors — skipping unmount.", Microsoft.Extensions.Logging.LogLevel.Warning);
                continue;
            }

            if (mountable.Count == 0)
            {
                if (token.IsCancellationRequested)
                    return;

                Log($"EntitlementCheckService: mount '{mount.MountName}' lost all entitlements, unmounting.", Microsoft.Extensions.Logging.LogLevel.Warning);

                try
                {
                    // Graceful unmount first. Any failure other than cancellation or disposal
                    // falls back to ForceUnmount, whose own exceptions reach the per-mount catch.
                    await _quaronexMountService.Unmount(mount).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is not OperationCanceledException and not ObjectDisposedException)
                {
                    Log($"EntitlementCheckService: graceful unmount failed for '{mount.MountName}': {ex.Message}. Forcing unmount.", Microsoft.Extensions.Logging.LogLevel.Warning);
                    await _quaronexMountService.ForceUnmount(mount).ConfigureAwait(false);
                }

                // The user is not told of an unmount when the service is shutting down.
                if (token.IsCancellationRequested)
                    return;

                _showWarning?.Invoke(
                    "License expired",
                    $"Mount \"{mount.MountName}\" was unmounted because its license or entitlements expired.");
            }
            else if (mountable.Count < bucketsInCloudRoot.Count)
            {
                if (token.IsCancellationRequested)
                    return;

                // For example, 5 buckets with 3 still mountable gives lostCount 2; the mount stays
                // mounted and only a warning is shown.
                int lostCount = bucketsInCloudRoot.Count - mountable.Count;
                Log($"EntitlementCheckService: mount '{mount.MountName}' lost entitlements for {lostCount} bucket(s).", Microsoft.Extensions.Logging.LogLevel.Warning);
                _showWarning?.Invoke(
                    "Entitlement warning",
                    $"Mount \"{mount.MountName}\": {lostCount} bucket(s) lost entitlements. Some buckets may not be accessible.");
            }
            }
            catch (Exception ex)
            {
                Log($"EntitlementCheckService: error checking mount '{mount.MountName}': {ex}", Microsoft.Extensions.Logging.LogLevel.Error);
            }
        }
    }

    public void Dispose()
    {
        CancellationTokenSource? cts;
        Task? runLoopTask;

        lock (_lock)
        {
            if (_disposed)
                return;
            _disposed = true;
            cts = _cts;
            runLoopTask = _runLoopTask;
            // Fields are cleared under the lock so a concurrent Start or CheckEntitlements sees
            // the disposed state, not a stale source.
            _cts = null;
            _runLoopTask = null;
        }

        cts?.Cancel();

        if (runLoopTask != null)
        {
            // The token source is disposed only after the loop task completes, so the loop never
            // observes a disposed source. Without a loop, it is disposed at once.
            runLoopTask.ContinueWith(_ =>
            {
                cts?.Dispose();
            }, TaskContinuationOptions.ExecuteSynchronously).FireAndForget();
        }
        else
        {
            cts?.Dispose();
        }

        Log("EntitlementCheckService disposed.");
    }
}
