using System.Runtime.InteropServices;

namespace Helpers.SystemInfo
{
    public static class OsTypeHelper
    {
        public static bool IsLinux() => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

        public static bool IsWindows() => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        public static bool IsOSX() => RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
    }
}
