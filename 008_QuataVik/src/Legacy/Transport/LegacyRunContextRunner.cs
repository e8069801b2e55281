namespace QuataVik.Legacy.Transport;

/// <summary>
/// Serializes run orchestration with one guaranteed context cleanup path.
/// </summary>
internal sealed class LegacyRunContextRunner<TContext>
    where TContext : class, IDisposable, new()
{
    private readonly SemaphoreSlim _runGate;

    internal LegacyRunContextRunner(SemaphoreSlim runGate)
    {
        _runGate = runGate ?? throw new ArgumentNullException(nameof(runGate));
    }

    /// <summary>
    /// Executes a callback with one run context, then clears context reference and releases run gate.
    /// </summary>
    internal async Task<TResult> RunAsync<TResult>(
        Func<TContext, Task<TResult>> runAsync,
        Action<TContext?> setActiveContext,
        Func<Exception, Task<TResult>> onErrorAsync)
    {
        // Waited before the context is created, so a second caller never builds a context while
        // one run is active.
        await _runGate.WaitAsync();
        using var context = new TContext();

        try
        {
            setActiveContext(context);
            try
            {
                return await runAsync(context);
            }
            catch (Exception ex)
            {
                // Errors from the callback become a result via onErrorAsync; errors from
                // onErrorAsync itself still propagate after cleanup.
                return await onErrorAsync(ex);
            }
        }
        finally
        {
            // Cleared before the gate is released so the next run never sees a stale context; the
            // using then disposes it.
            setActiveContext(null);
            _runGate.Release();
        }
    }
}
