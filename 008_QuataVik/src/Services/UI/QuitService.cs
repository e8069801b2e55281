/*
 * Implements IQuitService by delegating the exit to QuitHelper's desktop-lifetime shutdown.
 */
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.UI;

public sealed class QuitService : IQuitService
{
    public void CloseAllWindows(int exitCode = 0)
    {
        QuitHelper.CloseAllWindows(exitCode);
    }
}
