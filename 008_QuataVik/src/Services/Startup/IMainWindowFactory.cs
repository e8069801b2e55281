/*
 * Supplies the main window shell for an Avalonia desktop lifetime through GetOrCreate, a
 * lifetime-free TryGet, and Reinitialize.
 */
using Avalonia.Controls.ApplicationLifetimes;

namespace QuataVik.Services.Startup;

public interface IMainWindowFactory
{
    IMainWindowShell GetOrCreate(IClassicDesktopStyleApplicationLifetime desktop);
    IMainWindowShell TryGet();
    void Reinitialize(IClassicDesktopStyleApplicationLifetime desktop);
}
