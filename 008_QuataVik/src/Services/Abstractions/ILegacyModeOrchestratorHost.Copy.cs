using System;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Hooks the mode orchestrator calls around dispatch for logging, mode state and visibility.
/// </summary>
public interface ILegacyModeOrchestratorHost
{
    ModeFlag StartupMode { get; }

    void WriteStartupModeLog(ModeFlag mode);
    void SetModeForExecution(ModeFlag mode);
    void SyncCommandContextForModeExecution();
    void ApplyModeStartVisibility();
    void WriteModeDispatchFailure(ModeFlag mode);
    void WriteModeDispatchException(Exception exception);
}
