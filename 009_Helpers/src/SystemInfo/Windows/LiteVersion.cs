using System.Security.Principal;

namespace Helpers.SystemInfo.Windows
{
    public static class LiteVersion
    {
        /// <summary>
        /// True when the process runs elevated, i.e. with the Administrators group in its token.
        /// Only Windows has this; elsewhere the answer is false.
        /// </summary>
        public static bool IsAdmin()
        {
            if (!OsTypeHelper.IsWindows())
            {
                return false;
            }
            using var identity = WindowsIdentity.GetCurrent();
            return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
