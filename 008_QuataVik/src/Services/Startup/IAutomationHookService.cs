/*
 * Takes the startup arguments and the startup Task itself, so implementations can await it.
 */
namespace QuataVik.Services.Startup;

public interface IAutomationHookService
{
    Task RunIfRequestedAsync(string[] startupArgs, Task startupTask, CancellationToken token);
}
