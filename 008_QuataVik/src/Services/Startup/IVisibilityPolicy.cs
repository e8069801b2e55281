/*
 * Derives a VisibilityDecision from a StartupContext in one synchronous call.
 */
namespace QuataVik.Services.Startup;

public interface IVisibilityPolicy
{
    VisibilityDecision Decide(StartupContext context);
}
