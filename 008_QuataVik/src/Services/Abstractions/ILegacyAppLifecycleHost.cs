using System.Threading.Tasks;
using Avalonia.Interactivity;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Core steps the app orchestrator runs for init, start and exit.
/// </summary>
public interface ILegacyAppLifecycleHost
{
    Task InitCoreAsync(RoutedEventArgs args);
    Task ProcessApplicationStartCoreAsync();
    Task ExitCoreAsync(bool errorInitExit, ModeFlag mode, bool checkStatus, string language, object? data);
    Task ExitSimpleCoreAsync(bool errorInitExit);
}
