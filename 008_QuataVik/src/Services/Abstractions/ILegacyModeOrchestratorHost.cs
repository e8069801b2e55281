using QuataVik.Legacy;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Extends the mode host with hooks the orchestrator calls around dispatch.
/// </summary>
internal interface ILegacyModeOrchestratorHost : ILegacyModeHost
{
    ModeFlag StartupMode { get; }
    void WriteStartupModeLog(ModeFlag mode);
    /// <summary>
    /// Sets the mode that the following process call runs under.
    /// </summary>
    void SetModeForExecution(ModeFlag mode);
    void SyncCommandContextForModeExecution();
    void ApplyModeStartVisibility();
    /// <summary>
    /// Dispatch failures and exceptions are logged separately.
    /// </summary>
    void WriteModeDispatchFailure(ModeFlag mode);
    void WriteModeDispatchException(Exception exception);
}
