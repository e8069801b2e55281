using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace QuataVik.Services.Diagnostics;

/// <summary>
/// Provides debugger wait helpers for staging and local development scenarios.
/// </summary>
public static class DebuggerHelper
{
    /// <summary>
    /// Waits synchronously for the debugger to attach within the configured limit.
    /// </summary>
    /// <param name="limit">Maximum wait duration.</param>
    /// <returns>True if a debugger is attached after waiting; otherwise false.</returns>
public static bool WaitForDebugger(TimeSpan? limit = null)
    {
        // The synchronous wait defaults to 20 seconds while the async one defaults to 10.
        limit ??= TimeSpan.FromSeconds(20);

        Console.WriteLine($"◉ Waiting {limit.Value.TotalSeconds} secs for debugger (PID: {Environment.ProcessId})...");

        try
        {
            var start = DateTime.Now;
            // Polls every 100 ms, so attachment is noticed up to 100 ms late; the deadline uses
            // wall-clock time, so a clock change can shorten or lengthen the wait.
            while (!Debugger.IsAttached && DateTime.Now - start < limit.Value)
            {
                // Blocks the calling thread for the whole wait; call this before any UI thread
                // work starts.
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(100));
            }
        }
        catch (OperationCanceledException) { }

        Console.WriteLine(Debugger.IsAttached
            ? "✔ Debugger attached"
            : "✕ Continuing without debugger");

        // Re-reads the flag rather than the loop result, so a debugger attaching after the loop
        // still returns true.
        return Debugger.IsAttached;
    }

    /// <summary>
    /// Waits asynchronously for the debugger to attach within the configured limit.
    /// </summary>
    /// <param name="limit">Maximum wait duration.</param>
    /// <returns>True if a debugger is attached after waiting; otherwise false.</returns>
    public static async Task<bool> WaitForDebuggerAsync(TimeSpan? limit = null)
    {
        limit ??= TimeSpan.FromSeconds(10);
        Console.WriteLine($"◉ Waiting {limit.Value.TotalSeconds} secs for debugger (PID: {Environment.ProcessId})...");

        try
        {
            var start = DateTime.Now;
            while (!Debugger.IsAttached && DateTime.Now - start < limit.Value)
            {
                // Yields instead of blocking, so the caller's thread stays free during the wait.
                await Task.Delay(TimeSpan.FromMilliseconds(100));
            }
        }
        catch (OperationCanceledException) { }

        Console.WriteLine(Debugger.IsAttached
            ? "✔ Debugger attached"
            : "✕ Continuing without debugger");

        return Debugger.IsAttached;
    }
}
