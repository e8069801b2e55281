using System.Runtime.InteropServices;
using QuataVik.Services.Abstractions;

namespace QuataVik.Infrastructure.PlatformServices;

/// <summary>
/// The user32 window calls the legacy flows make to drive the imaging programs' windows. Only
/// Windows has them; elsewhere no window is found and nothing is sent.
/// </summary>
internal sealed class LegacyWindowInterop : ILegacyWindowInterop
{
    public nint FindWindow(string className, string windowName)
        => OperatingSystem.IsWindows() ? NativeMethods.FindWindow(className, windowName) : 0;

    public nint FindWindowEx(nint parentWindow, nint childAfterWindow, string className, string windowName)
        => OperatingSystem.IsWindows() ? NativeMethods.FindWindowEx(parentWindow, childAfterWindow, className, windowName) : 0;

    public nint SendMessage(nint window, int messageId, nint wParam, string lParam)
        => OperatingSystem.IsWindows() && window != 0 ? NativeMethods.SendMessage(window, messageId, wParam, lParam) : 0;

    public bool ShowWindow(nint window, int command)
        => OperatingSystem.IsWindows() && window != 0 && NativeMethods.ShowWindow(window, command);

    public bool SetForegroundWindow(nint window)
        => OperatingSystem.IsWindows() && window != 0 && NativeMethods.SetForegroundWindow(window);

    private static class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern nint FindWindow(string? className, string? windowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern nint FindWindowEx(nint parent, nint childAfter, string? className, string? windowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern nint SendMessage(nint window, int message, nint wParam, string lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ShowWindow(nint window, int command);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(nint window);
    }
}
