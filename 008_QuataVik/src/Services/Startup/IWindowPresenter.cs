/*
 * Presents the main window for a desktop lifetime in a given mode, with separate window and
 * taskbar visibility flags and a reason string.
 */
using Avalonia.Controls.ApplicationLifetimes;

namespace QuataVik.Services.Startup;

public interface IWindowPresenter
{
    void PresentMainWindow(
        IClassicDesktopStyleApplicationLifetime desktop,
        AppWindowMode mode,
        bool showWindow,
        bool showInTaskbar,
        string reason);
}
