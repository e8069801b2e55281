/*
 * Three cancellable update checks, split by trigger: after a command, periodic and manual.
 */
namespace QuataVik.Services.Startup;

public interface IUpdateOrchestrator
{
    Task CheckAfterCommandAsync(CancellationToken token);
    Task CheckPeriodicAsync(CancellationToken token);
    Task CheckManualAsync(CancellationToken token);
}
