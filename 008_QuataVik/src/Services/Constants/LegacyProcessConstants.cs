namespace QuataVik.Services.Constants;

/// <summary>
/// Legacy process/timer constants (wait, delays).
/// </summary>
internal static class LegacyProcessConstants
{
    /// <summary>
    /// 1.5 s pause after a process step.
    /// </summary>
    public const int PostProcessDelayMs = 1500;
}
