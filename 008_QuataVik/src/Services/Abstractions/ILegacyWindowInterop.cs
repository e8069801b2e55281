/*
 * Declares window lookup, messaging, show and foreground calls that all use native window handles
 * typed as nint. SendMessage passes its lParam as a string.
 */
namespace QuataVik.Services.Abstractions;

internal interface ILegacyWindowInterop
{
    nint FindWindow(string className, string windowName);
    nint FindWindowEx(nint parentWindow, nint childAfterWindow, string className, string windowName);
    nint SendMessage(nint window, int messageId, nint wParam, string lParam);
    bool ShowWindow(nint window, int command);
    bool SetForegroundWindow(nint window);
}
