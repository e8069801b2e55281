namespace Helpers.UnixTerminal
{
    /// <summary>
    /// What a finished shell command left: its exit code and both output streams.
    /// </summary>
    public class TerminalOutput
    {
        public int ExitCode { get; set; }
        public string StdOut { get; set; }
        public string StdErr { get; set; }
    }
}
