/*
 * Runs a startup operation, then exits or keeps running depending on its result and the
 * exitOnSuccess flag.
 */
using QuataVik.Services.Abstractions;
using QuataVik.Services.Constants;
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Legacy;

internal sealed class LegacyProcessStartupPipeline : ILegacyProcessStartupPipeline
{
    public async Task<OperationResult> RunAsync(
        Func<Task<OperationResult>> processAsync,
        Func<bool, Task> exitAsync,
        bool exitOnSuccess)
    {
        // Exceptions from processAsync are not caught and propagate to the caller without any exit
        // call.
        var result = await processAsync();
        if (!result.Success)
        {
            // A failure exits with true at once, with no delay, and the failed result is still
            // returned.
            await exitAsync(true);
            return result;
        }

        // The delay applies only after success and before the optional exit.
        await Task.Delay(TimeSpan.FromMilliseconds(LegacyProcessConstants.PostProcessDelayMs));
        // With exitOnSuccess false, the successful result is returned and no exit is requested.
        if (exitOnSuccess)
            await exitAsync(false);

        return result;
    }
}
