using QuataVik.Legacy;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Neutral access surface for the legacy static session runtime state.
/// Wraps MainFunc-owned fields so orchestration code stops mutating the legacy
/// host directly and can be unit tested through a replaceable state contract.
/// </summary>
internal interface ILegacySessionRuntimeState
{
    /// <summary>
    /// Session-wide state shared across the startup and mode flows.
    /// </summary>
    string MainPath { get; set; }
    string AppLanguage { get; set; }
    string MainServer { get; set; }
    bool LocalResources { get; set; }
    ModeFlag ExecMode { get; set; }
    ReturnValueFlag ReturnValue { get; set; }
    bool AppLog { get; set; }
    bool UpdateAvailable { get; set; }
    bool SuppressUpdateForManual { get; set; }
    bool ForceUiVisibleForManual { get; set; }
    bool ScanHeaderActive { get; set; }
    string? ScanHeaderPreviousMessage { get; set; }
    /// <summary>
    /// Gate that serializes manual commands.
    /// </summary>
    SemaphoreSlim ManualCommandGate { get; }
    LegacyInitState InitState { get; }
    bool InitStarted { get; }

    /// <summary>
    /// Returns false when init has already begun, so only one caller runs it.
    /// </summary>
    bool TryBeginInit();
    void MarkInitCompleted(bool success);
    /// <summary>
    /// Lets later callers wait for the init started by another caller and get its outcome.
    /// </summary>
    Task<bool> WaitForInitAsync();
    /// <summary>
    /// Resets the core session state.
    /// </summary>
    void ResetCoreState();
}
