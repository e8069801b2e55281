using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace obveLin.Services;

/// <summary>
/// Native interop helper class for making certain low level system calls.
/// Mostly we use the standard .NET APIs for file system access, but for certain operations that are not available in .NET,
/// or when we need specific behavior that differs from .NET (like not following symlinks), we use this interop class.
/// </summary>
internal static partial class NSFileManagerInterop
{
    // Exception classes
    public class SystemIOException : IOException
    {
        /// <summary>
        /// Holds the raw errno from the failed call, so callers can branch on errors that have no
        /// dedicated exception type.
        /// </summary>
        public int Code { get; }

        public SystemIOException(int code, string message)
            : base(message) => this.Code = code;
    }
    /// <summary>
    /// Thrown by Rename when the two paths are on different devices.
    /// </summary>
    public class CrossDeviceException : IOException
    {
        public CrossDeviceException() : base("cross-device operation not allowed") { }
    }

    /// <summary>
    /// Derives from UnauthorizedAccessException rather than IOException, so catch blocks for
    /// IOException will not catch it.
    /// </summary>
    public class PermissionDeniedException : UnauthorizedAccessException
    {
        public PermissionDeniedException() : base("operation not permitted") { }
    }

    public class OperationNotSupportedException : IOException
    {
        public OperationNotSupportedException() : base("operation not supported") { }
    }
    
    // Constants
    private const int k_cf_string_encoding_utf8 = 0x08000100; // kCFStringEncodingUTF8
    /// <summary>
    /// These errno values are the ones mapped to dedicated exceptions in Rename.
    /// </summary>
    private const int exdev = 18;   // EXDEV  - Cross-device link
    private const int eperm = 1;    // EPERM  - Operation not permitted
    private const int eacces = 13;  // EACCES - Permission denied
    private const int enotsup = 45; // ENOTSUP - Operation not supported

    // Only used indirectly, on macOS applications will be sandboxed
    // When we have a security application group identifier configured, we make these calls
    [LibraryImport("/System/Library/Frameworks/Foundation.framework/Foundation", EntryPoint = "objc_getClass")]
    internal static partial nint objc_getClass(
        [MarshalAs(UnmanagedType.LPUTF8Str)] string name);

    [LibraryImport("/System/Library/Frameworks/Foundation.framework/Foundation", EntryPoint = "sel_registerName")]
    internal static partial nint sel_registerName(
        [MarshalAs(UnmanagedType.LPUTF8Str)] string name);

    // These may throw NSException, method body will not execute if the selector is not recognized
    [LibraryImport("/System/Library/Frameworks/Foundation.framework/Foundation", EntryPoint = "objc_msgSend")]
    private static partial nint objc_msgSend(nint receiver, nint selector);

    [LibraryImport("/System/Library/Frameworks/Foundation.framework/Foundation", EntryPoint = "objc_msgSend")]
    private static partial nint objc_msgSend(nint receiver, nint selector, nint arg1);

    [LibraryImport("/System/Library/Frameworks/Foundation.framework/Foundation", EntryPoint = "CFStringCreateWithCString")]
    internal static partial nint CFStringCreateWithCString(
        nint alloc,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string cStr,
        int encoding);

    [LibraryImport("/System/Library/Frameworks/Foundation.framework/Foundation", EntryPoint = "CFStringGetMaximumSizeForEncoding")]
    private static partial int CFStringGetMaximumSizeForEncoding(int length, int encoding);

    [LibraryImport("/System/Library/Frameworks/Foundation.framework/Foundation", EntryPoint = "CFStringGetCString")]
    [return: MarshalAs(UnmanagedType.I1)]
    private static partial bool CFStringGetCString(nint theString, nint buffer, int bufferSize, int encoding);

    [LibraryImport("/System/Library/Frameworks/Foundation.framework/Foundation", EntryPoint = "CFStringGetLength")]
    private static partial int CFStringGetLength(nint theString);

    [LibraryImport("/System/Library/Frameworks/Foundation.framework/Foundation", EntryPoint = "CFRelease")]
    private static partial void CFRelease(nint cf);
    
    // Generic interop calls
    // Not that the lib path is a bit misleading, ultimately we're defining a import handle and using the C runtime APIs
    [LibraryImport("libSystem.dylib")]
    internal static partial nint strerror(int errnum);

    /// <summary>
    /// When strerror yields no readable string, the message falls back to the raw number, for
    /// example "Unknown error 999".
    /// </summary>
    internal static string StrError(int errnum) =>
        Marshal.PtrToStringUTF8(strerror(errnum)) ?? $"Unknown error {errnum}";

    /// <summary>
    /// Combined stat buffer for both macOS arm64 and x86_64. Woefully incomplete/incorrect.
    /// The real struct changes between the 32bit and 64bit OS versions, but since we just read st_dev, we can use the 64bit layout for both.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Stat
    {
        /// <summary>
        /// Only this field is read by this class. The fields after it exist to give the buffer
        /// enough size for stat to write into.
        /// </summary>
        public uint St_dev;       // Device number

        public ushort St_mode;    // File type and permissions
        public ushort St_nlink;   // Hard link count
        public ulong St_ino;     // Inode number

        public uint St_uid;       // User ID
        public uint St_gid;       // Group ID

        public uint St_rdev;      // Device number (if special file)

        // Times are stored as time_t (8 bytes on 64-bit)
        public nint St_atimespec_sec;
        public nint St_atimespec_nsec;
        public nint St_mtimespec_sec;
        public nint St_mtimespec_nsec;
        public nint St_ctimespec_sec;
        public nint St_ctimespec_nsec;
        public nint St_birthtimespec_sec;
        public nint St_birthtimespec_nsec;

        public long St_size;      // File size in bytes
        public long St_blocks;    // Number of blocks

        public int St_blksize;    // Block size
        public uint St_flags;     // User-defined flags
        public uint St_gen;       // File generation number

        public int St_lspare;     // Reserved
        public long St_qspare0;    // Reserved
        public long St_qspare1;    // Reserved
    }

    /// <summary>
    /// Follows symlinks, so St_dev belongs to the target rather than to the link itself.
    /// </summary>
    [LibraryImport("libSystem.dylib", EntryPoint = "stat", SetLastError = true)]
    internal static partial int stat([MarshalAs(UnmanagedType.LPUTF8Str)] string path, out Stat buf);

    /// <summary>
    /// Get the path for a given directory for a given macOS security group.
    /// </summary>
    public static string GetContainerURLForSecurityApplicationGroupIdentifier(string groupIdentifier)
    {

        nint nsFileManagerClass = objc_getClass("NSFileManager");
        nint defaultManagerSel = sel_registerName("defaultManager");
        // The class and selector handles are not checked before the send. Only the returned
        // manager is tested for null.
        nint fileManager = objc_msgSend(nsFileManagerClass, defaultManagerSel);

        if (fileManager == IntPtr.Zero)
        {
            throw new InvalidOperationException("Failed to get NSFileManager defaultManager");
        }

        // Create NSString for group identifier - we allocate a normal .Net string
        nint nsIdentifier = CFStringCreateWithCString(
            IntPtr.Zero,
            groupIdentifier,
            k_cf_string_encoding_utf8);

        if (nsIdentifier == IntPtr.Zero)
        {
            throw new InvalidOperationException("Failed to create NSString for group identifier: " + groupIdentifier);
        }
        try
        {
            // The trailing colon is part of the selector name, because the method takes one
            // argument.
            nint containerURLSel = sel_registerName("containerURLForSecurityApplicationGroupIdentifier:");
            // Sends the message with the group identifier as its single argument. A null result
            // means no container was returned for this group.
            nint containerURL = objc_msgSend(fileManager, containerURLSel, nsIdentifier);

            if (containerURL == IntPtr.Zero)
            {
                throw new InvalidOperationException("containerURLForSecurityApplicationGroupIdentifier returned null for group: " + groupIdentifier);
            }

            nint pathSel = sel_registerName("path");
            nint pathNSString = objc_msgSend(containerURL, pathSel);

            if (pathNSString == IntPtr.Zero)
            {
                throw new InvalidOperationException("Failed to get path from container URL");
            }

            // Get the length explicitly
            int length = CFStringGetLength(pathNSString);
            // An empty path is treated as a failure, so the method never returns an empty string
            // from the conversion below.
            if (length == 0)
            {
                throw new InvalidOperationException("Container URL path is empty");
            }

            // Get the maximum buffer size needed
            int maxSize = CFStringGetMaximumSizeForEncoding(length, k_cf_string_encoding_utf8) + 1;
            nint buffer = Marshal.AllocHGlobal(maxSize);
            try
            {
                if (!CFStringGetCString(pathNSString, buffer, maxSize, k_cf_string_encoding_utf8))
                {
                    throw new InvalidOperationException("Failed to convert NSString to C string");
                }

                // CFStringGetCString wrote a NUL-terminated UTF-8 string, so the text is read up
                // to the terminator and never past it.
                return Marshal.PtrToStringUTF8(buffer) ?? throw new InvalidOperationException("Converted path string is null or empty");
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
        finally
        {
            // The NSString from CFStringCreateWithCString is owned by this method, so it is
            // released on every path, including when the lookups below throw. The container URL
            // and path objects are not released here.
            CFRelease(nsIdentifier);
        }
    }

    // We use native calls here to work around issues with .Net, where File.Move does not accept Dest directory
    // and throws an UnauthorizedAccessException when attempting to move a directory across file systems.
    // Also rename(2) lets us detect whether a move is possible at all, unlike with the .Net API.
    // We really just need a more reliable way of moving files around in the virtual filesystem...

    // Can call rename(2) on this pair without EXDEV. In practice this
    /// means both paths are on the same device.
    /// This *may* still have linuxism semantics, if the drivers do not handle xattrs etc separately, throwing either errno:ENOTSUP
    /// or erron:EPERM (see further below)
    public static bool CanLink(string src, string dstDir)
    {
        // The check uses only St_dev, so the rest of the struct layout does not matter here. It
        // returns false when either path cannot be stat'ed, not just when the devices differ.
        return stat(src, out var s1) == 0 && stat(dstDir, out var s2) == 0 && s1.St_dev == s2.St_dev;
    }

    [LibraryImport("libSystem.dylib", EntryPoint = "rename", SetLastError = true)]
    internal static partial int rename(
        [MarshalAs(UnmanagedType.LPUTF8Str)] string oldPath,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string newPath);

    /// <summary>
    /// Throws on failure: CrossDeviceException for EXDEV, PermissionDeniedException for EPERM or
    /// EACCES, OperationNotSupportedException for ENOTSUP, and SystemIOException with the errno
    /// otherwise.
    /// </summary>
    public static void Rename(string oldPath, string newPath)
    {
        if (rename(oldPath, newPath) == 0)
            return;

        // SetLastError on the import lets GetLastWin32Error return the errno that rename(2) set.
        // It must be read before any other interop call overwrites it.
        int err = Marshal.GetLastWin32Error();

        switch (err)
        {
            case exdev:
                throw new CrossDeviceException();
            // EPERM and EACCES both become the same exception, so callers cannot tell them apart.
            case eperm:
            case eacces:
                throw new PermissionDeniedException();
            case enotsup:
                throw new OperationNotSupportedException();
            default:
                // Any errno not mapped above keeps its numeric code and gets the platform's
                // strerror text.
                throw new SystemIOException(err, StrError(err));
        }
    }
}
