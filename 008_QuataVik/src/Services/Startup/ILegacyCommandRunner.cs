/*
 * Runs legacy commands asynchronously for a StartupContext, taking a cancellation token.
 */
namespace QuataVik.Services.Startup;

public interface ILegacyCommandRunner
{
    Task RunAsync(StartupContext context, CancellationToken token);
}
