/*
 * Builds a FUSE mount command on a given start info and runs it as a foreground process through
 * ForegroundProcess, tagged "MACFUSE". MacfuseProcessConfig chooses optional flags:
 * single-threaded, debug logging and read-only. appendToStartInfo adds those flags, then the
 * foreground flag, the mount options and the mount path, and sets the working directory.
 * IsNoteworthyErrorLine is passed to the base as the filter for stderr lines worth reporting.
 */
using System.Diagnostics;
using obveLin.Util;
using DynamicData;

namespace obveLin.Services;

public class MacfuseProcessConfig
{
    public bool RunSingleThreaded { get; init; }
    public bool FilesystemLogging { get; init; }
    public bool IsReadOnly { get; init; }


    public MacfuseProcessConfig()
    {
    }
}

public class ForegroundMacfuseProcess : ForegroundProcess
{
    /// <summary>
    /// Mutates and returns the same start info so it can be used inside the base-constructor call.
    /// </summary>
    private static ProcessStartInfo appendToStartInfo(
        ProcessStartInfo startInfo,
        string absoluteMountPath,
        string cloudRoot,
        string volumeName,
        MacfuseProcessConfig config)
    {
        if (config.RunSingleThreaded)
        {
            startInfo.ArgumentList.Add(
                "-s");
        }

        if (config.FilesystemLogging)
        {
            startInfo.ArgumentList.Add(
                "-d");
        }

        if (config.IsReadOnly)
        {
            startInfo.ArgumentList.Add(
                "-r");
        }

        // For example, cloudRoot "/a/b/" and volume " Vol " give
        // daemon_timeout=3600,modules=subdir,subdir=/a/b,fsname=objectMount,volname=Vol.
        string mountOptions = "daemon_timeout=3600,modules=subdir,subdir=" + cloudRoot.TrimEnd('/') +
                              ",fsname=objectMount," +
                              "volname=" + volumeName.Trim();

        {
            // Added after the optional flags: -f keeps the process in the foreground, and the
            // mount path with its trailing slash trimmed comes last.
            startInfo.ArgumentList.AddRange(["-f", "-o", mountOptions, absoluteMountPath.TrimEnd('/')]);
        }
        startInfo.WorkingDirectory = Locations.LocalApplicationStorage;
        return startInfo;
    }

    /// <summary>
    /// Plain substring matches; any other stderr line is not flagged.
    /// </summary>
    private static bool IsNoteworthyErrorLine(string line)
    {
        return line.Contains("unknown option") ||
               line.Contains("failed to exec mount program");
    }

    public ForegroundMacfuseProcess(ProcessStartInfo startInfo,
        string absMountPath, string cloudRoot, string volumeName, MacfuseProcessConfig config,
        CancellationToken cancellationToken,
        DataReceivedEventHandler? dataStdoutHandler = null,
        DataReceivedEventHandler? stderrHandler = null,
        EventHandler? deathHandler = null)
        : base("MACFUSE", appendToStartInfo(startInfo, absMountPath, cloudRoot, volumeName, config), cancellationToken,
            dataStdoutHandler,
            stderrHandler, deathHandler, IsNoteworthyErrorLine)
    {
    }
}
