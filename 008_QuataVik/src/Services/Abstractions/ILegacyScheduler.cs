namespace QuataVik.Services.Abstractions;

/// <summary>
/// Neutral dispatch contract for legacy-compatible runtime code.
/// Exists to avoid direct Dispatcher coupling in non-UI code paths.
/// </summary>
public interface ILegacyScheduler
{
    /// <summary>
    /// Dispatch contract: run code on the UI thread or in the background.
    /// </summary>
    bool IsUiThread { get; }
    void PostToUi(Action action);
    /// <summary>
    /// Blocks until the action has run on the UI thread, unlike PostToUi.
    /// </summary>
    void InvokeOnUi(Action action);
    Task InvokeOnUiAsync(Action action, CancellationToken token = default);
    Task InvokeOnUiAsync(Func<Task> action, CancellationToken token = default);
    Task<T> InvokeOnUiAsync<T>(Func<T> action, CancellationToken token = default);
    /// <summary>
    /// Runs work off the UI thread; the token can cancel it.
    /// </summary>
    Task RunBackgroundAsync(Func<Task> action, CancellationToken token = default);
}
