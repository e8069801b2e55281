/*
 * Has the same signature as IStartupModeStage, so both stages consume the same StartupContext.
 */
namespace QuataVik.Services.Startup;

public interface IStartupPostActivationStage
{
    Task ExecuteAsync(StartupContext context, CancellationToken token);
}
