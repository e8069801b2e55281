/*
 * Holds shared activation state: URI scheme arguments, a macOS scheme flag, and two suppression
 * flags. Each Suppress call marks the next init URI or the next startup mode run for suppression.
 * The matching TryConsume call reports whether that mark was set.
 */
namespace QuataVik.Services.Startup;

public interface IActivationContext
{
    string[]? UriSchemeArgs { get; set; }
    bool MacOsSchemeTriggered { get; set; }

    void SuppressNextInitUriConsumption();
    bool TryConsumeInitUriSuppression();
    void SuppressNextStartupModeExecution();
    bool TryConsumeStartupModeExecutionSuppression();
}
