/*
 * Pauses the process until a debugger attaches or a time limit passes, checking
 * Debugger.IsAttached every 100 ms. It prints the PID to the console so a debugger can be attached
 * to it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace QuataVik.Helpers
{
    public static class DebuggerHelper
    {
        /// <summary>
        /// Blocks the calling thread. The limit defaults to 20 seconds here but to 10 seconds in
        /// the async variant.
        /// </summary>
        public static bool WaitForDebugger(TimeSpan? limit = null)
        {
            var effectiveLimit = limit ?? TimeSpan.FromSeconds(20);
            Console.WriteLine($"◉ Waiting {effectiveLimit.TotalSeconds} secs for debugger (PID: {Environment.ProcessId})...");

            try
            {
                var t0 = DateTime.Now;
                // Measures with wall-clock DateTime.Now, so changing the system clock during the
                // wait shortens or lengthens it.
                while (!Debugger.IsAttached && (DateTime.Now - t0) < effectiveLimit)
                    Thread.Sleep(TimeSpan.FromMilliseconds(100));
            }
            catch (OperationCanceledException) { /* ignore */ }

            Console.WriteLine(Debugger.IsAttached
                ? "✔ Debugger attached"
                : "✕ Continuing without debugger");

            // Re-read after the loop, so a debugger that attaches right at the deadline still
            // yields true.
            return Debugger.IsAttached;
        }

        /// <summary>
        /// Awaits Task.Delay between checks, so no thread is blocked while waiting.
        /// </summary>
        public static async Task<bool> WaitForDebuggerAsync(TimeSpan? limit = null)
        {
            var effectiveLimit = limit ?? TimeSpan.FromSeconds(10);
            Console.WriteLine($"◉ Waiting {effectiveLimit.TotalSeconds} secs for debugger (PID: {Environment.ProcessId})...");

            try
            {
                var start = DateTime.Now;
                while (!Debugger.IsAttached && (DateTime.Now - start) < effectiveLimit)
                    await Task.Delay(TimeSpan.FromMilliseconds(100));
            }
            catch (OperationCanceledException) { /* ignore */ }

            Console.WriteLine(Debugger.IsAttached
                ? "✔ Debugger attached"
                : "✕ Continuing without debugger");

            return Debugger.IsAttached;
        }
    }
}
