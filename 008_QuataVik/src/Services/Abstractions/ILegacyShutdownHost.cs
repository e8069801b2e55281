using Avalonia.Controls;
using QuataVik.Legacy;
using QuataVik.ViewModels;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Host data and hooks the shutdown flow needs to run an update before exit.
/// </summary>
internal interface ILegacyShutdownHost
{
    Window Window { get; }
    ModeFlag Mode { get; }
    bool IsApiCoreMode { get; }
    /// <summary>
    /// True when the update is suppressed for a manual run.
    /// </summary>
    bool IsManualUpdateSuppressed { get; }
    MainViewModel CreateMainViewModel();
    IUpdaterService GetUpdaterService();
    IProgress<int> GetUpdateProgress();
    /// <summary>
    /// Replaces the progress reporter used during the update.
    /// </summary>
    void SetUpdateProgress(IProgress<int> updateProgress);
    Task RunSimulateUpdateUiAsync(MainViewModel vm);
    void WriteExitDiagnostics(bool errorInitExit);
}
