using System;
using Helpers.SystemInfo;

namespace Helpers.UnixTerminal
{
    public static class GlobalDataProvider
    {
        /// <summary>
        /// True on Linux or macOS when the effective user is root (for example under sudo).
        /// </summary>
        public static bool IsAgentRunningAsRoot()
        {
            return !OsTypeHelper.IsWindows() && Environment.IsPrivilegedProcess;
        }
    }
}
