/*
 * Manages an Avalonia window's AppWindowMode from the defaults given to Initialize; it also
 * attaches a MainView, applies update decorations and tries to open diagnostics, returning a bool.
 */
using Avalonia.Controls;
using QuataVik.Services.Startup;
using QuataVik.Views;

namespace QuataVik.Services.UI;

public interface IMainWindowModeController
{
    AppWindowMode CurrentMode { get; }

    void Initialize(Window window, WindowDecorations defaultDecorations, bool defaultExtendClientAreaToDecorationsHint);
    void AttachMainView(MainView mainView);
    void SetMode(AppWindowMode mode);
    void ApplyUpdateDecorations(bool isUpdating);
    bool TryOpenDiagnosticsView();
}
