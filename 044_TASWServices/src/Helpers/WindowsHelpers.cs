using System;
using System.Runtime.InteropServices;
using Helpers.ProcessSup;

namespace TA.SW.Services.Helpers;

/// <summary>Shell notification codes of SHChangeNotify (shlobj_core.h).</summary>
public static class NativeEnums
{
    [Flags]
    public enum HChangeNotifyEventID : uint
    {
        SHCNE_ASSOCCHANGED = 0x08000000
    }

    [Flags]
    public enum HChangeNotifyFlags : uint
    {
        SHCNF_IDLIST = 0x0000
    }
}

/// <summary>Shell calls of Windows.</summary>
public static class WinApiAdapter
{
    [DllImport("shell32.dll", SetLastError = true)]
    public static extern void SHChangeNotify(NativeEnums.HChangeNotifyEventID wEventId,
        NativeEnums.HChangeNotifyFlags uFlags, IntPtr dwItem1 = default, IntPtr dwItem2 = default);
}

public static class MiscActions
{
    /// <summary>Rebuilds the shell icon cache of Windows 8.1 and older (ie4uinit), waiting for it to finish.</summary>
    public static void ClearIconCache()
    {
        using var process = ProcessRunner.CreateProcessFor("ie4uinit.exe", "-ClearIconCache");
        process.Start();
        process.WaitForExit();
    }
}

/// <summary>A registry key the operation needs is missing.</summary>
public class RegistryKeyNotFoundException : Exception
{
    public RegistryKeyNotFoundException(string message) : base(message) { }
}
