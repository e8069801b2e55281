/*
 * Wraps the command-run context with a status logger, a check for whether to exit after a failed
 * run, and that exit step.
 */
using System.Threading.Tasks;

namespace QuataVik.Legacy.Fiskal;

internal sealed class LegacyFiskalRunProcessContext
{
    internal required LegacyFiskalRunCommandsContext Commands { get; init; }
    internal required Action<LogFlag> WriteLogItemStatus { get; init; }
    internal required Func<bool> ShouldExitAfterRunFailure { get; init; }
    internal required Func<Task> ExitAfterRunFailureAsync { get; init; }
}
