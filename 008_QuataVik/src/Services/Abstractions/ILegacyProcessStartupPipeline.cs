/*
 * Declares a startup run that receives a process delegate, an exit delegate taking a bool and an
 * exitOnSuccess flag, and returns an OperationResult.
 */
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyProcessStartupPipeline
{
    Task<OperationResult> RunAsync(
        Func<Task<OperationResult>> processAsync,
        Func<bool, Task> exitAsync,
        bool exitOnSuccess);
}
