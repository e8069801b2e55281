/*
 * Runs an external executable with redirected streams and returns its Process. Every public
 * overload fills in defaults, mostly from DefaultStartInfo, and forwards to the full Invoke. That
 * method appends arguments and environment variables, writes optional stdin, drains stdout and
 * stderr in parallel, waits for exit, and checks the exit code against a predicate. A failed check
 * throws UnexpectedReturnCodeException. TryInvoke turns any exception into false and reports the
 * exit code through an out parameter. Subclasses set ExecutableFilePath and may override
 * DefaultStartInfo to add settings.
 */
using System.Diagnostics;
using obveLin.Util;
using DynamicData;
using Microsoft.Extensions.Logging;

namespace obveLin.Services;
using InvocationParameter = string;

public interface IExecutableInvokable
{
    string ExecutableFilePath { get; }

    public Process Invoke(
        IEnumerable<InvocationParameter> parameters,
        out string processStdout,
        out string processStderr);

    public Process InvokeAndCheck(
        ProcessStartInfo startInfo,
        IEnumerable<InvocationParameter> parameters,
        out string processStdout,
        out string processStderr,
        Func<int, bool> returnCodeComparator,
        IDictionary<string, string>? environmentVariables = null,
        bool waitForExit = true);

    public Process InvokeAndCheck(
        IEnumerable<InvocationParameter> parameters,
        out string processStdout,
        out string processStderr,
        Func<int, bool> returnCodeComparator,
        IDictionary<string, string>? environmentVariables = null,
        bool waitForExit = true);

    public Process InvokeAndCheck(
        IEnumerable<InvocationParameter> parameters,
        string processStdin,
        out string processStdout,
        out string processStderr,
        Func<int, bool> returnCodeComparator);

    bool TryInvoke(
        IEnumerable<InvocationParameter> parameters,
        out string stdout,
        out string stderr,
        out int exitCode,
        Func<int, bool>? returnCodeComparator = null,
        IDictionary<string, string>? environmentVariables = null);
}

public abstract class ExecutableInvokable : IExecutableInvokable
{
    /// <summary>
    /// Thrown when the exit-code predicate rejects a code; ReturnCode holds the rejected value, and
    /// the message includes captured stdout and stderr.
    /// </summary>
    public class UnexpectedReturnCodeException : Exception
    {
        public readonly int ReturnCode;

        public UnexpectedReturnCodeException(string message, int actualReturnCode) : base(message)
        {
            ReturnCode = actualReturnCode;
        }
    }

    public virtual Process Invoke(
        IEnumerable<InvocationParameter> parameters,
        out string processStdout,
        out string processStderr)
    {
        // The predicate accepts every code, so this overload never throws for a non-zero exit.
        return Invoke(DefaultStartInfo(), parameters, "", out processStdout, out processStderr, _ => true);
    }

    public virtual Process InvokeAndCheck(
        ProcessStartInfo startInfo,
        IEnumerable<InvocationParameter> parameters,
        out string processStdout,
        out string processStderr,
        Func<int, bool> returnCodeComparator,
        IDictionary<string, string>? environmentVariables = null,
        bool waitForExit = true)
    {
        return Invoke(startInfo, parameters, "", out processStdout, out processStderr, returnCodeComparator,
            environmentVariables, waitForExit);
    }

    public virtual Process InvokeAndCheck(
        IEnumerable<InvocationParameter> parameters,
        out string processStdout,
        out string processStderr,
        Func<int, bool> returnCodeComparator,
        IDictionary<string, string>? environmentVariables = null,
        bool waitForExit = true)
    {
        return Invoke(DefaultStartInfo(), parameters, "", out processStdout, out processStderr, returnCodeComparator,
            environmentVariables, waitForExit);
    }

    public virtual Process InvokeAndCheck(
        IEnumerable<InvocationParameter> parameters,
        string processStdin,
        out string processStdout,
        out string processStderr,
        Func<int, bool> returnCodeComparator)
    {
        return Invoke(DefaultStartInfo(), parameters, processStdin, out processStdout, out processStderr,
            returnCodeComparator);
    }

    public bool TryInvoke(
        IEnumerable<InvocationParameter> parameters,
        out string stdout,
        out string stderr,
        out int exitCode,
        Func<int, bool>? returnCodeComparator = null,
        IDictionary<string, string>? environmentVariables = null)
    {
        // Defaults are reported when Invoke throws: empty output and exit code -1.
        stdout = "";
        stderr = "";
        exitCode = -1;
        try
        {
            // The predicate is passed to Invoke, so a rejected exit code throws there and the
            // method returns false.
            Process proc = Invoke(DefaultStartInfo(), parameters, "", out stdout, out stderr,
                returnCodeComparator,
                environmentVariables);
            // Invoke waits for exit by default, so ExitCode is readable here.
            if (proc.HasExited)
            {
                exitCode = proc.ExitCode;
            }
        }
        catch (Exception)
        {
            return false;
        }

        if (returnCodeComparator != null)
        {
            return returnCodeComparator(exitCode);
        }

        return true;
    }

    public virtual string ExecutableFilePath { get; init; } = string.Empty;


    /// <summary>
    /// Each call builds a new start info. UseShellExecute must be false for the stream redirection
    /// to work. The credentials and license paths are passed to the tool through environment
    /// variables.
    /// </summary>
    public virtual ProcessStartInfo DefaultStartInfo()
    {
        ProcessStartInfo startInfo = new()
        {
            CreateNoWindow = true,
            UseShellExecute = false,
            FileName = ExecutableFilePath,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            RedirectStandardInput = true,
            EnvironmentVariables =
            {
                ["QUARONEX_CREDENTIALS"] = Locations.DefaultCredsDirectory,
                ["QUARONEX_LICENSE_PATH"] = Locations.LicenseFile
            }
        };
        return startInfo;
    }

    public virtual Process Invoke(
        ProcessStartInfo startInfo,
        IEnumerable<InvocationParameter> parameters,
        string processStdin,
        out string processStdout,
        out string processStderr,
        Func<int, bool>? returnCodeComparator = null,
        IDictionary<string, string>? environmentVariables = null,
        bool waitForExit = true)
    {
        // Arguments are appended to any already in startInfo, so reusing one start info across
        // calls accumulates arguments; the callers here pass a fresh one each time. A null
        // parameter list adds nothing.
        startInfo.ArgumentList.AddRange(parameters ?? Array.Empty<InvocationParameter>());
        if (environmentVariables != null)
        {
            foreach ((string key, string value) in environmentVariables)
            {
                // Caller-supplied variables override same-named defaults from DefaultStartInfo.
                startInfo.Environment[key] = value;
            }
        }

        // The command line is logged up front only for detached runs or at trace level; waited
        // runs log it together with the exit code below.
        if (!waitForExit || Logger.MinimumLogLevel == LogLevel.Trace)
        {
            Log(
                "Invoking executable at '" + ExecutableFilePath + "' with parameters " +
                string.Join(" ", startInfo.ArgumentList.ToArray()),
                LogLevel.Debug);
        }

        // Process.Start may return null, and that case is turned into an exception so callers
        // always receive a process.
        Process exeProcess = Process.Start(startInfo) ?? throw new InvalidOperationException();

        if (startInfo.RedirectStandardInput)
        {
            StreamWriter stdInWriter = exeProcess.StandardInput;
            if (processStdin.Length > 0)
            {
                // Stdin is closed after the write when waiting, so a tool that reads until end of
                // input can finish.
                stdInWriter.WriteLine(processStdin);
            }

            // When not waiting, stdin is left open and the caller can keep writing through the
            // returned Process.
            if (waitForExit)
            {
                stdInWriter.Close();
            }
        }

        // Both pipes are read concurrently so that a child blocked on a full stderr buffer cannot
        // deadlock a sequential stdout read. For detached runs, nothing is read and both outputs
        // are empty.
        Task<string> stdoutTask = waitForExit && startInfo.RedirectStandardOutput
            ? Task.Run(() => exeProcess.StandardOutput.ReadToEnd())
            : Task.FromResult("");
        Task<string> stderrTask = waitForExit && startInfo.RedirectStandardError
            ? Task.Run(() => exeProcess.StandardError.ReadToEnd())
            : Task.FromResult("");
        processStdout = stdoutTask.GetAwaiter().GetResult();
        processStderr = stderrTask.GetAwaiter().GetResult();

        if (waitForExit)
        {
            // Required before ExitCode can be read.
            exeProcess.WaitForExit();
        }

        if (waitForExit)
        {
            int realExitCode = exeProcess.ExitCode;
            Log(
                $"{ExecutableFilePath} {string.Join(" ", startInfo.ArgumentList.ToArray())} returned with exit code {realExitCode}",
                LogLevel.Debug);
            // A null predicate skips the check. For example, with code => code == 0 and an exit of
            // 2, the method throws instead of returning.
            if (returnCodeComparator != null && !returnCodeComparator(realExitCode))
            {
                throw new UnexpectedReturnCodeException(
                    $"{ExecutableFilePath} exit code {realExitCode} failed comparison.\n\nStdout: {processStdout} \n\nStderr: {processStderr}",
                    realExitCode);
            }
        }

        // For detached runs the process may still be running, and the caller owns it.
        return exeProcess;
    }
}
