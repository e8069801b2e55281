/*
 * Wraps Avalonia's UI dispatcher for thread checks, fire-and-forget posts, synchronous and
 * asynchronous invocation with a cancellable wait, and background work on the thread pool.
 */
using Avalonia.Threading;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Legacy;

internal sealed class LegacyScheduler : ILegacyScheduler
{
    public bool IsUiThread => Dispatcher.UIThread.CheckAccess();

    public void PostToUi(Action action) => Dispatcher.UIThread.Post(action);

    /// <summary>
    /// On the UI thread the action runs inline; elsewhere it blocks until the dispatcher has run
    /// it.
    /// </summary>
    public void InvokeOnUi(Action action)
    {
        if (IsUiThread)
            action();
        else
            Dispatcher.UIThread.Invoke(action);
    }

    /// <summary>
    /// This always goes through the dispatcher, even on the UI thread. The token cancels only the
    /// wait, not the queued action.
    /// </summary>
    public Task InvokeOnUiAsync(Action action, CancellationToken token = default)
        => Dispatcher.UIThread.InvokeAsync(action).GetTask().WaitAsync(token);

    /// <summary>
    /// On the UI thread the delegate runs inline. In both branches the token cancels only the
    /// await, not the work itself.
    /// </summary>
    public async Task InvokeOnUiAsync(Func<Task> action, CancellationToken token = default)
    {
        if (IsUiThread)
            await action().WaitAsync(token);
        else
            await Dispatcher.UIThread.InvokeAsync(action).WaitAsync(token);
    }

    public Task<T> InvokeOnUiAsync<T>(Func<T> action, CancellationToken token = default)
        => Dispatcher.UIThread.InvokeAsync(action).GetTask().WaitAsync(token);

    /// <summary>
    /// The token stops the work only if it is cancelled before Task.Run starts the delegate.
    /// </summary>
    public Task RunBackgroundAsync(Func<Task> action, CancellationToken token = default)
        => Task.Run(action, token);
}
