using System.Diagnostics;

namespace Helpers.ProcessSup
{
    public static class ProcessRunner
    {
        /// <summary>
        /// Prepares, without starting, a process for fileName with the given arguments. A plain
        /// process has its output streams redirected and no window. An elevated one goes through
        /// the shell with the "runas" verb, which cannot redirect streams.
        /// </summary>
        public static Process CreateProcessFor(string fileName, string arguments, string workingDirectory = null, bool elevated = false)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
            {
                WorkingDirectory = workingDirectory ?? string.Empty
            };
            if (elevated)
            {
                startInfo.UseShellExecute = true;
                startInfo.Verb = "runas";
            }
            else
            {
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
            }
            return new Process { StartInfo = startInfo };
        }
    }
}
