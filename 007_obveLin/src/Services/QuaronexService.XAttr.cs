using System.Runtime.InteropServices;

namespace obveLin.Services;

/// <summary>
/// Extended attribute calls in the macOS form (position, options; options 1 = don't follow a
/// symlink), carried to the Linux calls (l*xattr for options 1) elsewhere.
/// </summary>
public partial class QuaronexService
{
    private static long getxattr(string path, string name, byte[]? value, ulong size, uint position, int options) =>
        OperatingSystem.IsMacOS()
            ? mac_getxattr(path, name, value, size, position, options)
            : options == 1 ? linux_lgetxattr(path, name, value, size) : linux_getxattr(path, name, value, size);

    private static int setxattr(string path, string name, byte[] value, ulong size, uint position, int options) =>
        OperatingSystem.IsMacOS()
            ? mac_setxattr(path, name, value, size, position, options)
            : options == 1 ? linux_lsetxattr(path, name, value, size, 0) : linux_setxattr(path, name, value, size, 0);

    private static int removexattr(string path, string name, int options) =>
        OperatingSystem.IsMacOS()
            ? mac_removexattr(path, name, options)
            : options == 1 ? linux_lremovexattr(path, name) : linux_removexattr(path, name);

    [DllImport("libc", EntryPoint = "getxattr", SetLastError = true)]
    private static extern long mac_getxattr(string path, string name, byte[]? value, ulong size, uint position, int options);
    [DllImport("libc", EntryPoint = "setxattr", SetLastError = true)]
    private static extern int mac_setxattr(string path, string name, byte[] value, ulong size, uint position, int options);
    [DllImport("libc", EntryPoint = "removexattr", SetLastError = true)]
    private static extern int mac_removexattr(string path, string name, int options);

    [DllImport("libc", EntryPoint = "getxattr", SetLastError = true)]
    private static extern long linux_getxattr(string path, string name, byte[]? value, ulong size);
    [DllImport("libc", EntryPoint = "lgetxattr", SetLastError = true)]
    private static extern long linux_lgetxattr(string path, string name, byte[]? value, ulong size);
    [DllImport("libc", EntryPoint = "setxattr", SetLastError = true)]
    private static extern int linux_setxattr(string path, string name, byte[] value, ulong size, int flags);
    [DllImport("libc", EntryPoint = "lsetxattr", SetLastError = true)]
    private static extern int linux_lsetxattr(string path, string name, byte[] value, ulong size, int flags);
    [DllImport("libc", EntryPoint = "removexattr", SetLastError = true)]
    private static extern int linux_removexattr(string path, string name);
    [DllImport("libc", EntryPoint = "lremovexattr", SetLastError = true)]
    private static extern int linux_lremovexattr(string path, string name);
}
