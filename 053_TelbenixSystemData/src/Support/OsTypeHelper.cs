/*
 * Thin wrappers over RuntimeInformation.IsOSPlatform, used to pick the platform services.
 * GetCurrentPlatform checks Windows, then Linux, and reports OSX for any other platform.
 */
using System.Runtime.InteropServices;

namespace Telbenix.SystemData.Support
{
    internal static class OsTypeHelper
    {
        public static bool IsLinux() => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

        public static bool IsWindows() => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        public static bool IsOSX() => RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

        public static OSPlatform GetCurrentPlatform()
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? OSPlatform.Windows
                : RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? OSPlatform.Linux : OSPlatform.OSX;
        }
    }
}
