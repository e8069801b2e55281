namespace QuataVik.Services.Startup;

/// <summary>
/// Holds single-instance activation state.
/// </summary>
internal sealed class ActivationContext : IActivationContext
{
    /// <summary>
    /// Holds 0 or 1. Interlocked lets set and consume race across threads without losing or
    /// repeating a suppression.
    /// </summary>
    private int _suppressNextInitUriConsumption;


    /// <summary>
    /// true when a macOS custom-scheme single-instance case has been forwarded.
    /// </summary>
    public bool MacOsSchemeTriggered { get; set; }

    public void SuppressNextInitUriConsumption() =>
        Interlocked.Exchange(ref _suppressNextInitUriConsumption, value: 1);

    /// <summary>
    /// Returns true at most once, then resets. Several Suppress calls before a consume collapse
    /// into one.
    /// </summary>
    public bool TryConsumeInitUriSuppression() =>
        Interlocked.Exchange(ref _suppressNextInitUriConsumption, value: 0) == 1;

    private int _suppressNextStartupModeExecution;

    public void SuppressNextStartupModeExecution() =>
        Interlocked.Exchange(ref _suppressNextStartupModeExecution, value: 1);

    public bool TryConsumeStartupModeExecutionSuppression() =>
        Interlocked.Exchange(ref _suppressNextStartupModeExecution, value: 0) == 1;

    /// <summary>
    /// Startup args recorded from a scheme activation request.
    /// Before this is set, it contains an empty array.
    /// </summary>
    public string[] UriSchemeArgs { get; set; } = [];
}
