using System;
using System.Diagnostics;
using Helpers.SystemInfo;

namespace Helpers
{
    /// <summary>
    /// Hands a link or a folder to the program the desktop opens it with.
    /// </summary>
    public static class ExplorerOperator
    {
        public static void OpenUrl(string url)
        {
            Open(url);
        }

        /// <summary>
        /// Like OpenUrl, but a failure to start the opener is returned as false instead of thrown.
        /// </summary>
        public static bool TryOpenUrl(string url)
        {
            try
            {
                Open(url);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void OpenDefaultFileExplorer(string path)
        {
            if (OsTypeHelper.IsWindows())
            {
                Process.Start(new ProcessStartInfo("explorer.exe", "\"" + path + "\"") { UseShellExecute = true })?.Dispose();
                return;
            }
            Open(path);
        }

        private static void Open(string target)
        {
            ProcessStartInfo startInfo;
            if (OsTypeHelper.IsWindows())
            {
                startInfo = new ProcessStartInfo(target) { UseShellExecute = true };
            }
            else
            {
                startInfo = new ProcessStartInfo(OsTypeHelper.IsLinux() ? "xdg-open" : "open") { UseShellExecute = false };
                startInfo.ArgumentList.Add(target);
            }
            Process.Start(startInfo)?.Dispose();
        }
    }
}
