/*
 * Awaits a task whose result nobody observes. Cancellation is logged at debug level and other
 * exceptions at error level, so neither escapes the async void method.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace obveLin.Util;

public static class TaskExtensions
{
    public static async void FireAndForget(this Task task)
    {
        try
        {
            await task;
        }
        catch (OperationCanceledException)
        {
            Logger.Log("Fire-and-forget task was cancelled", LogLevel.Debug);
        }
        catch (Exception e)
        {
            Logger.Log("Fire-and-forget task failed: " + e.Message, LogLevel.Error);
        }
    }
}
