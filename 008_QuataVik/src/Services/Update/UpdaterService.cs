/*
 * Serializes update work: check-and-apply and availability checks share one single-slot semaphore,
 * so only one runs at a time and later callers wait, and each call then delegates to Updater.
 */
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Update;

public sealed class UpdaterService : IUpdaterService
{
    private readonly Updater _updater;
    private readonly SemaphoreSlim _updateGate = new(1, 1);

    public UpdaterService(Updater updater)
    {
        _updater = updater;
    }

    public async Task CheckAndApplyAsync(
        string[] desktopArgs,
        IProgress<int>? progress = null,
        Action<string, string>? onUpdateFound = null,
        Func<Task>? onNoUpdateAsync = null,
        Func<CancellationToken, Task<bool>>? beforeApplyAsync = null,
        CancellationToken cancellationToken = default)
    {
        // Cancellation while waiting throws before the gate is taken, so no Release follows.
        await _updateGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            await _updater.CheckAndApplyAsync(
                desktopArgs,
                progress,
                onUpdateFound,
                onNoUpdateAsync,
                beforeApplyAsync,
                cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            // Released in finally so a failing or cancelled update does not block later calls.
            _updateGate.Release();
        }
    }

    public async Task<UpdateAvailabilityStatus> CheckAvailabilityAsync(CancellationToken cancellationToken = default)
    {
        await _updateGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Shares the gate, so an availability check waits for any running apply to finish.
            return await _updater.CheckAvailabilityAsync(cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _updateGate.Release();
        }
    }
}
