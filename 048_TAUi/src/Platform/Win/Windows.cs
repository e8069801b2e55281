using System;
using System.Runtime.InteropServices;

namespace TA.Ui.Platform.Win;

/// <summary>
/// Windows-only window tweaks; on other systems they do nothing.
/// </summary>
public static class Windows
{
    private const int GwlExStyle = -20;
    private const long WsExToolWindow = 0x00000080;
    private const long WsExAppWindow = 0x00040000;

    /// <summary>
    /// Keeps the window out of the Alt+Tab list (a tool window).
    /// </summary>
    public static void RemoveFromAltTab(Avalonia.Controls.Window window)
    {
        if (!OperatingSystem.IsWindows())
            return;

        IntPtr? handle = window.TryGetPlatformHandle()?.Handle;
        if (handle is null)
            return;

        long style = GetWindowLongPtr(handle.Value, GwlExStyle).ToInt64();
        style = (style | WsExToolWindow) & ~WsExAppWindow;
        SetWindowLongPtr(handle.Value, GwlExStyle, new IntPtr(style));
    }

    [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
    private static extern IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
    private static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
}
