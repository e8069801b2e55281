using System.Diagnostics;
using System.Threading.Tasks;

namespace Helpers.UnixTerminal
{
    public static class TerminalAdapter
    {
        /// <summary>
        /// Runs the command line through bash -c, waits for it to end, and returns its exit code
        /// with stdout and stderr, each trimmed of leading and trailing white space.
        /// </summary>
        public static TerminalOutput GetCommandResultTrimmed(string command)
        {
            var startInfo = new ProcessStartInfo("/bin/bash")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            startInfo.ArgumentList.Add("-c");
            startInfo.ArgumentList.Add(command);

            using var process = Process.Start(startInfo)!;
            // Both streams are read at once, so a full stderr pipe cannot stall the command.
            Task<string> stdOut = process.StandardOutput.ReadToEndAsync();
            Task<string> stdErr = process.StandardError.ReadToEndAsync();
            process.WaitForExit();

            return new TerminalOutput
            {
                ExitCode = process.ExitCode,
                StdOut = stdOut.GetAwaiter().GetResult().Trim(),
                StdErr = stdErr.GetAwaiter().GetResult().Trim()
            };
        }
    }
}
