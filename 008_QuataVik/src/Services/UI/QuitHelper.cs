using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;

namespace QuataVik.Services.UI;

/// <summary>
/// Helper estático para cerrar la aplicación desde cualquier punto de la UI sin
/// necesidad de inyectar IQuitService — ideal para botones Close en control cloud
/// donde el DataContext es el objeto de dominio y no el ViewModel
/// </summary>
public static class QuitHelper
{
    /// <summary>
    /// Does nothing outside a classic desktop lifetime. Shutdown is posted to the UI thread, so
    /// this returns before the app closes, from any thread.
    /// </summary>
    public static void CloseAllWindows(int exitCode = 0)
    {
        if (Application.Current!.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime lifetime)
            return;

        Dispatcher.UIThread.Post(() =>
        {
            lifetime.Shutdown(exitCode);
        });
    }
}
