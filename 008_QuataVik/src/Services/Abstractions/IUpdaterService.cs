/*
 * Checks for an update and applies it, with optional hooks for progress, for a found update and
 * for no update, plus a cancellable check awaited before applying. A separate call only reports
 * whether an update is available.
 */
namespace QuataVik.Services.Abstractions;

public interface IUpdaterService
{
    Task CheckAndApplyAsync(string[] desktopArgs, IProgress<int>? progress = null, Action<string, string>? onUpdateFound = null, Func<Task>? onNoUpdateAsync = null, Func<CancellationToken, Task<bool>>? beforeApplyAsync = null, CancellationToken cancellationToken = default);

    Task<UpdateAvailabilityStatus> CheckAvailabilityAsync(CancellationToken cancellationToken = default);
}
