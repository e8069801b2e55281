using System;
using System.Threading.Tasks;
using Avalonia.Threading;

namespace ZenbeTra.Core.Parallel
{
    /// <summary>
    /// Runs work on the UI thread: Post queues it, InvokeAsync gives a task that ends when it ran.
    /// </summary>
    public static class ParallelHelper
    {
        public static void Post(Action action) => Dispatcher.UIThread.Post(action);

        public static void Post(Action action, DispatcherPriority priority) => Dispatcher.UIThread.Post(action, priority);

        public static Task InvokeAsync(Action action) => Dispatcher.UIThread.InvokeAsync(action).GetTask();

        public static Task InvokeAsync(Action action, DispatcherPriority priority) => Dispatcher.UIThread.InvokeAsync(action, priority).GetTask();

        public static Task InvokeAsync(Func<Task> action) => Dispatcher.UIThread.InvokeAsync(action);

        /// <summary>
        /// On macOS the native calls must run on the UI thread; elsewhere the action runs at once
        /// on the calling thread.
        /// </summary>
        public static Task InvokeAsyncOnMac(Action action)
        {
            if (OperatingSystem.IsMacOS())
                return InvokeAsync(action);

            action();
            return Task.CompletedTask;
        }
    }
}
