/*
 * Picks an AppWindowMode from a StartupContext synchronously, in the same shape as
 * IVisibilityPolicy.
 */
namespace QuataVik.Services.Startup;

public interface IWindowModePolicy
{
    AppWindowMode Decide(StartupContext context);
}
