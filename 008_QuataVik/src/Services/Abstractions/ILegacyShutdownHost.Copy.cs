using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using QuataVik.ViewModels;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// What shutdown needs from the window: mode, update UI hooks and exit diagnostics.
/// </summary>
public interface ILegacyShutdownHost
{
    Window Window { get; }
    ModeFlag Mode { get; }
    bool IsApiCoreMode { get; }
    bool IsManualUpdateSuppressed { get; }
    MainViewModel? CreateMainViewModel();
    IUpdaterService? GetUpdaterService();
    IProgress<int>? GetUpdateProgress();
    void SetUpdateProgress(IProgress<int>? updateProgress);
    Task RunSimulateUpdateUiAsync(MainViewModel vm);
    void WriteExitDiagnostics(bool errorInitExit);
}
