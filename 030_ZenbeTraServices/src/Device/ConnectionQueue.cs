namespace ZenbeTra.Services.Device;

/// <summary>
/// Runs channel connections one at a time; among the waiting ones the highest priority runs first
/// (same priority: in the order they came).
/// </summary>
public class ConnectionQueue
{
    private readonly PriorityQueue<Func<Task>, (int, long)> _waiting = new();
    private long _order;
    private bool _running;

    public Task<T> Enqueue<T>(Func<Task<T>> work, int priority = 0)
    {
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        lock (_waiting)
        {
            _waiting.Enqueue(async () =>
            {
                try { done.SetResult(await work()); }
                catch (Exception ex) { done.SetException(ex); }
            }, (-priority, _order++));
            if (!_running)
            {
                _running = true;
                _ = Task.Run(RunAsync);
            }
        }
        return done.Task;
    }

    private async Task RunAsync()
    {
        while (true)
        {
            Func<Task> next;
            lock (_waiting)
            {
                if (!_waiting.TryDequeue(out next, out _))
                {
                    _running = false;
                    return;
                }
            }
            await next();
        }
    }
}
