using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace IxdeTro.SignHashHelper;

/// <summary>
/// Keeps unmanaged blocks handed to native calls alive until Dispose frees them all.
/// </summary>
internal sealed class HeapBlockRetainer : IDisposable
{
    private readonly List<IntPtr> _blocks = new();

    public IntPtr Alloc(int size)
    {
        var p = Marshal.AllocHGlobal(size);
        _blocks.Add(p);
        return p;
    }

    public IntPtr AllocBytes(byte[] data)
    {
        var p = Alloc(Math.Max(data?.Length ?? 0, 1));
        if (data?.Length > 0) Marshal.Copy(data, 0, p, data.Length);
        return p;
    }

    public IntPtr AllocStruct<T>(T value) where T : struct
    {
        var p = Alloc(Marshal.SizeOf<T>());
        Marshal.StructureToPtr(value, p, false);
        return p;
    }

    /// <summary>Zero-terminated 8-bit string (OIDs and other ASCII text).</summary>
    public IntPtr AllocAsciiString(string text) => AllocBytes(Encoding.ASCII.GetBytes((text ?? "") + "\0"));

    /// <summary>Zero-terminated wide string in the platform's wchar_t width.</summary>
    public IntPtr AllocWideString(string text) =>
        AllocBytes((OperatingSystem.IsWindows() ? Encoding.Unicode : Encoding.UTF32).GetBytes((text ?? "") + "\0"));

    /// <summary>Zero-terminated UTF-8 string.</summary>
    public IntPtr AllocString(string text, Encoding encoding = null) =>
        AllocBytes((encoding ?? Encoding.UTF8).GetBytes((text ?? "") + "\0"));

    public void Dispose()
    {
        foreach (var p in _blocks) Marshal.FreeHGlobal(p);
        _blocks.Clear();
    }
}
