/*
 * Starts watchers from profiles, clears them, reports busy state and a config fingerprint string,
 * and can preempt backfill while draining foreground work within a timeout.
 */
namespace QuataVik.Services.Startup;

public interface IWatchersBootstrapper
{
    Task StartFromProfilesAsync(CancellationToken token);
    Task ClearAllAsync(CancellationToken token);
    bool AreWatchersBusy();
    bool AreForegroundWatchersBusy();
    string GetWatcherConfigFingerprint();
    Task<bool> PreemptBackfillAndDrainForegroundAsync(TimeSpan foregroundDrainTimeout, CancellationToken token);
}
