/*
 * One startup stage, run asynchronously against the shared StartupContext.
 */
namespace QuataVik.Services.Startup;

public interface IStartupModeStage
{
    Task ExecuteAsync(StartupContext context, CancellationToken token);
}
