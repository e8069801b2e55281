using Helpers.SystemInfo;

namespace Helpers.Business
{
    /// <summary>
    /// The operating systems a handler works on.
    /// </summary>
    public enum SupportPlatform
    {
        All,
        Windows,
        Linux
    }

    public static class SupportPlatformExtensions
    {
        public static bool IsOsSupport(this SupportPlatform platform)
        {
            return platform switch
            {
                SupportPlatform.All => true,
                SupportPlatform.Windows => OsTypeHelper.IsWindows(),
                SupportPlatform.Linux => OsTypeHelper.IsLinux(),
                _ => false
            };
        }
    }
}
