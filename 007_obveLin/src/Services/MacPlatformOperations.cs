/*
 * Carries out mount operations on macOS: it starts the backend executable through a
 * ForegroundSmbProcess, polls statfs until a mountpoint appears or disappears, unmounts with
 * diskutil and sends SIGUSR1 so the backend reloads its configuration. One backend process and its
 * mount path are held in currentProcess and currentMountPath, which CreateMountProcess, Unmount,
 * SignalReload and OnProcessExited all share. During a deliberate unmount, Unmount marks the exit
 * as expected and detaches OnProcessExited, then restores both if the unmount fails or the process
 * keeps running, so MountFailed is raised only for unexpected exits. CheckMountPrerequisites and
 * CheckCloudPath are preflight checks that throw a typed exception for the first problem found.
 */
using System.Diagnostics;
using obveLin.Util;

using Avalonia.Threading;
using AvaloniaProgressRing;

using System.Runtime.InteropServices;
using System.Text.Json;

using Logger = obveLin.Util.Logger;
using Microsoft.Extensions.Logging;
using obveLin.Models;

namespace obveLin.Services;

public class MacPlatformOperations : IPlatformOperations
{
    /// <summary>
    /// Darwin's number for SIGUSR1; Linux uses 10, so this value only holds on macOS.
    /// </summary>
    private const int SIGUSR1 = 30;
    /// <summary>
    /// Upper bound Unmount waits for the backend to exit after the last mount is removed; once it
    /// passes, a warning is logged and no error is thrown.
    /// </summary>
    private const int LastMountExitTimeoutSeconds = 20;
    /// <summary>
    /// The one backend process owned here: CreateMountProcess replaces it, and Unmount clears it
    /// only once it has exited and is still the current process.
    /// </summary>
    private ForegroundProcess? currentProcess;
    /// <summary>
    /// Mount path reported by MountFailed; it is set and cleared together with currentProcess.
    /// </summary>
    private string? currentMountPath;
    /// <summary>
    /// Set to true by CreateMountProcess and never set back in this class; it selects statfs
    /// polling in WaitForMountReady, the per-mount branch in Unmount and skips Favorites in
    /// OnMountSucceeded.
    /// </summary>
    private bool _isMultiMountMode = false;
    public event EventHandler<MountFailedEventArgs>? MountFailed;
    
    /// <summary>
    /// CheckCloudPath also uses this, so the preflight runs the same binary that will mount.
    /// </summary>
    public string GetExecutableName(MountsConfiguration mountsConfig)
    {
        return mountsConfig.UseSmbOnMac ? "miravio-smb" : "miravio";
    }
    
    public ForegroundProcess CreateMountProcess(MountExe exe, QuaronexMount mount, MountsConfiguration mountsConfig, CancellationToken cancellationToken)
    {
        // Dispose previous process if it exists
        currentProcess?.Dispose();
        
        // Recorded so that OnProcessExited can name this path if the process later dies
        // unexpectedly.
        currentMountPath = mount.MountPath;
        _isMultiMountMode = true;

        // May throw IOException before any process object is created, leaving currentProcess
        // disposed but not replaced.
        EnsureMountParentExists(mount.MountPath);
        var backend = mountsConfig.UseSmbOnMac ? "SMB" : "MACFUSE";

        ProcessStartInfo processStartInfo = exe.DefaultStartInfo();

        // Outside SMB mode, give the mounted volume the bundled icon if it exists.
        if (!mountsConfig.UseSmbOnMac && File.Exists(Locations.MacMountVolumeIconPath))
        {
            // The icon argument is added only for the macFUSE backend and only when the icon file
            // is present; otherwise the argument is left out.
            processStartInfo.ArgumentList.Add($"--volicon={Locations.MacMountVolumeIconPath}");
        }
        // The backend label ("SMB" or "MACFUSE") and the config file path go to the process
        // wrapper; the token lets the caller cancel it.
        currentProcess = new ForegroundSmbProcess(processStartInfo, Locations.ConfigurationFilePath, cancellationToken, backend);
        // Wire up the process exit event to notify main view
        currentProcess.ProcessExited += OnProcessExited;
        
        return currentProcess;
    }

    /// <summary>
    /// Chooses a readiness check: multi-mount mode waits for a real mountpoint via statfs,
    /// otherwise it polls for the fuseReady extended attribute on a ForegroundMacfuseProcess.
    /// </summary>
    public async Task<bool> WaitForMountReady(string mountPath, ForegroundProcess process, int timeoutSeconds)
    {
        if (_isMultiMountMode)
        {
            return await WaitForSmbMountReady(mountPath, process, timeoutSeconds);
        }
        else
        {
            int waitedSeconds = 0;
            Logger.Log("Waiting for FUSE to be ready");
            
            // The as-cast yields null for any other process type; the loop is then skipped and the
            // method returns false with a warning.
            var macfuseProcess = process as ForegroundMacfuseProcess;

            while (macfuseProcess != null && !macfuseProcess.HasExited() && waitedSeconds < timeoutSeconds)
            {
                try
                {
                    // Try to get the extended attribute
                    var extAttr = QuaronexService.GetXAttr(mountPath, "user.om.fuseReady");
                    
                    if (extAttr != null)
                    {
                        Logger.Log("FUSE is ready");
                        return true;
                    }
                    else
                    {
                        Logger.Log($"getxattr on {mountPath} for user.om.fuseReady returned null", LogLevel.Trace);
                    }
                }
                catch (Exception ex)
                {
                    // A failing getxattr is logged and the polling continues; the loop ends only
                    // on readiness, process exit or timeout.
                    Logger.Log($"Error checking FUSE ready attribute: {ex.Message}");
                }
                
                await Task.Delay(TimeSpan.FromSeconds(1));
                waitedSeconds += 1;
            }

            // Checked in this order so the log states why false was returned: no macFUSE process,
            // process died, or timeout.
            if (macfuseProcess == null)
            {
                Logger.Log("Macfuse process not captured, so can't wait for fuseReady", LogLevel.Warning);
                return false;
            }
            else if (macfuseProcess.HasExited())
            {
                Logger.Log("Macfuse process died before fuseReady", LogLevel.Error);
                return false;
            }
            
            Logger.Log("FUSE not ready before time out", LogLevel.Error);
            return false;
        }
    }

    private async Task<bool> WaitForSmbMountReady(string mountPath, ForegroundProcess process, int timeoutSeconds)
    {
        int waitedSeconds = 0;
        Logger.Log($"Waiting for mount at {mountPath}");

        // Stops early when the process exits, since a dead backend cannot complete the mount;
        // otherwise it checks about once a second up to timeoutSeconds times.
        while (!process.HasExited() && waitedSeconds < timeoutSeconds)
        {
            if (IsMountPointMounted(mountPath))
            {
                Logger.Log($"Mount ready at {mountPath}");
                return true;
            }

            Logger.Log($"Mount not yet ready at {mountPath}", LogLevel.Trace);

            await Task.Delay(TimeSpan.FromSeconds(1));
            waitedSeconds += 1;
        }

        if (process.HasExited())
        {
            Logger.Log("Mount process died before mount was ready", LogLevel.Error);
            return false;
        }

        Logger.Log("Mount not ready before timeout", LogLevel.Error);
        return false;
    }

    /// <summary>True if path is the mountpoint of a mounted filesystem.</summary>
    internal static bool IsMountPointMounted(string path) => GetMountInfo(path) != null;

    /// <summary>
    /// fstypename and mounted-from for the filesystem mounted at path, or
    /// null if path is not a mountpoint.
    /// </summary>
    internal static unsafe (string fsType, string fromName)? GetMountInfo(string path)
    {
        try
        {
            // A missing directory cannot be a mountpoint, so statfs is skipped for it.
            if (!Directory.Exists(path))
                return null;

            if (StatFs.statfs(path, out var sfs) != 0)
                return null;

            // statfs on any path reports the filesystem that contains it, so only an exact match
            // with its mount-on name marks a mount root. For example, "/Volumes/x/sub" inside a
            // mount at "/Volumes/x" gives null, and so does "/Volumes/x/" with a trailing slash.
            if (new string(sfs.f_mntonname) != path)
                return null;

            return (new string(sfs.f_fstypename), new string(sfs.f_mntfromname));
        }
        catch
        {
            // Every failure reads as "not mounted", so an error here makes WaitForSmbUnmount
            // report success.
            return null;
        }
    }

    /// <summary>
    /// Returns true once the mountpoint is gone, and also when the process has exited; it returns
    /// false only when the timeout runs out with the process still alive and the mount still
    /// present.
    /// </summary>
    public async Task<bool> WaitForSmbUnmount(string mountPath, ForegroundProcess process, int timeoutSeconds)
    {
        int waitedSeconds = 0;
        Logger.Log($"Waiting for unmount of {mountPath}");

        while (!process.HasExited() && waitedSeconds < timeoutSeconds)
        {
            if (!IsMountPointMounted(mountPath))
            {
                Logger.Log($"Mount removed at {mountPath}");
                return true;
            }

            await Task.Delay(TimeSpan.FromSeconds(1));
            waitedSeconds += 1;
        }

        if (process.HasExited())
        {
            Logger.Log("Mount process exited during unmount wait", LogLevel.Warning);
            return true;
        }

        Logger.Log("Unmount not completed before timeout", LogLevel.Warning);
        return false;
    }

    private static async Task WaitForProcessExit(ForegroundProcess process, int timeoutSeconds)
    {
        Logger.Log("Waiting for backend process to exit after last unmount");

        var baseProcess = process.BaseProcess;
        if (baseProcess != null)
        {
            try
            {
                // The token cancels after timeoutSeconds, turning an overlong wait into
                // OperationCanceledException; timing out only logs and returns.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds));
                await baseProcess.WaitForExitAsync(cts.Token);
                return;
            }
            catch (OperationCanceledException)
            {
                Logger.Log($"Backend still alive {timeoutSeconds}s after last unmount", LogLevel.Warning);
                return;
            }
            catch (Exception ex)
            {
                // Any other failure falls through to polling, which then gets a fresh full
                // timeout.
                Logger.Log($"WaitForExitAsync failed, falling back to polling: {ex.Message}", LogLevel.Debug);
            }
        }

        int waitedSeconds = 0;
        while (!process.HasExited() && waitedSeconds < timeoutSeconds)
        {
            await Task.Delay(TimeSpan.FromSeconds(1));
            waitedSeconds += 1;
        }

        if (!process.HasExited())
        {
            Logger.Log($"Backend still alive {timeoutSeconds}s after last unmount", LogLevel.Warning);
        }
    }
    
    public void SignalReload()
    {
        // Read once so that the checks and the kill act on the same object even if the field is
        // reassigned in between.
        var process = currentProcess;
        // The empty property pattern matches any non-null value, so this rejects null, an exited
        // process or one with no underlying Process.
        if (process is not { } || process.HasExited() || process.BaseProcess == null)
        {
            Logger.Log("Cannot signal reload: no running mount process", LogLevel.Warning);
            return;
        }

        Logger.Log($"Sending SIGUSR1 to mount process (PID {process.BaseProcess.Id})");
        MacHelper.LibcKill(process.BaseProcess, SIGUSR1);
    }

    private readonly PathResolvedExecutableInvokable syncCmd = new("sync");
    private readonly PathResolvedExecutableInvokable diskutilCmd = new("diskutil");
    /// <summary>
    /// Does nothing when no process is owned. osx is a snapshot; comparing it later with
    /// currentProcess shows whether a new mount replaced it in the meantime.
    /// </summary>
    public async Task Unmount(string mountPath, bool force, bool isLastMount)
    {
        var osx = currentProcess;
        if (osx == null)
        {
            return;
        }

        // The multi-mount branch unmounts one path, signals a reload and keeps the process if it
        // survives; the legacy branch first runs sync, then unmounts and always disposes the
        // process.
        if (_isMultiMountMode)
        {
            // In multi-mount mode, unmount specific mount
            // The exit that may follow is expected, so stop treating it as a failure.
            osx.ExpectedExit = true;
            // Setting ExpectedExit and detaching the handler both keep an exit during diskutil
            // from raising MountFailed.
            osx.ProcessExited -= OnProcessExited;

            bool smbUnmountSucceeded = false;
            try
            {
                await Task.Run(() =>
                {
                    // Example: force=true and "/Volumes/x" give ["unmount", "force",
                    // "/Volumes/x"]; force=false gives ["unmount", "/Volumes/x"].
                    List<string> argv = [
                        "unmount",
                        ..(force ? new List<string>{"force"} : new List<string>()),
                        mountPath,
                    ];

                    // Any non-zero diskutil exit becomes MountMightBeInUseException. The exception
                    // comes back out of Task.Run through the await, after the finally block has
                    // restored monitoring.
                    if (!diskutilCmd.TryInvoke(argv, out _, out _, out _, i => i == 0))
                    {
                        throw new MountMightBeInUseException($"Couldn't unmount \"{mountPath}\": one or more applications may be currently using it.");
                    }
                });
                // Reached only when the await did not throw, so the finally block restores
                // monitoring only after a failed unmount.
                smbUnmountSucceeded = true;
            }
            finally
            {
                // If we still own this process and the unmount did not succeed,
                // restore exit monitoring.
                if (!smbUnmountSucceeded && currentProcess == osx)
                {
                    osx.ExpectedExit = false;
                    osx.ProcessExited += OnProcessExited;
                }
            }

            // Tell the backend to reload its config.
            SignalReload();

            // The last mount waits up to 20 s for the backend to exit; any other mount pauses one
            // second before HasExited is checked.
            if (isLastMount)
            {
                // Wait for the backend process to actually exit before returning
                await WaitForProcessExit(osx, LastMountExitTimeoutSeconds);
            }
            else
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            // Dispose and clear the fields only after a real exit, and only while this is still
            // the current process; a survivor gets monitoring back so a later crash is reported.
            if (osx.HasExited())
            {
                osx.Dispose();
                if (currentProcess == osx)
                {
                    currentProcess = null;
                    currentMountPath = null;
                }
            }
            else
            {
                // Process is still running
                // Re-enable exit monitoring for this process
                osx.ExpectedExit = false;
                osx.ProcessExited += OnProcessExited;
            }
        }
        else
        {
            // Legacy: shutdown the entire process
            syncCmd.InvokeAndCheck(null, out _, out _, i => i == 0, null, true);

            // As in the multi-mount branch, a deliberate exit must not be reported; monitoring
            // comes back only if the unmount fails.
            osx.ExpectedExit = true;
            osx.ProcessExited -= OnProcessExited;

            bool unmountSucceeded = false;
            try
            {
                await Task.Run(() =>
                {
                    List<string> argv = [
                        "unmount",
                        ..(force ? new List<string>{"force"} : new List<string>()),
                        mountPath,
                    ];

                    if (!diskutilCmd.TryInvoke(argv, out _, out _, out _, i => i == 0))
                    {
                        throw new MountMightBeInUseException($"Couldn't unmount \"{mountPath}\": one or more applications may be currently using it.");
                    }
                });
                unmountSucceeded = true;
            }
            finally
            {
                // Restore monitoring if the process is still current but the unmount failed
                if (!unmountSucceeded && currentProcess == osx)
                {
                    osx.ExpectedExit = false;
                    osx.ProcessExited += OnProcessExited;
                }
            }
            
            // Disposed whether or not the process has exited, because the legacy mode serves one
            // mount per process.
            osx.Dispose();
            if (currentProcess == osx)
            {
                currentProcess = null;
                currentMountPath = null;
            }
        }
    }
    
    /// <summary>
    /// Raises MountFailed only for an unexpected exit while a mount path is recorded. The captured
    /// error comes from the sender when it is a ForegroundProcess and is null otherwise.
    /// </summary>
    private void OnProcessExited(object? sender, ProcessExitedEventArgs e)
    {
        var mountPath = currentMountPath;
        if (e.WasUnexpected && mountPath != null)
        {
            Logger.Log($"macOS mount process failed unexpectedly at {mountPath}", LogLevel.Error);
            var capturedError = (sender as ForegroundProcess)?.CapturedError;
            MountFailed?.Invoke(this, new MountFailedEventArgs(mountPath, e.ProcessId, capturedError));
        }
    }
    
    // Creates the mount point's parent directory, unless it is /Volumes.
    private static void EnsureMountParentExists(string mountPath)
    {
        // "/Volumes/Data" gives "/Volumes" and is skipped; "/Users/me/mnt/data" gives
        // "/Users/me/mnt", which must be made writable. A null or empty parent is also skipped.
        var parent = Path.GetDirectoryName(mountPath);
        if (string.IsNullOrEmpty(parent) || parent == "/Volumes")
        {
            return;
        }

        try
        {
            Locations.EnsureDirectoryIsWritable(parent);
        }
        catch (Exception ex)
        {
            // Any failure is rethrown as IOException naming the parent directory, with the
            // original exception kept as its inner exception.
            throw new IOException($"Cannot create mount point directory '{parent}': {ex.Message}", ex);
        }
    }

    public void OnMountSucceeded(string mountPath)
    {
        // Only add to favorites in legacy mode, not in multi-mount mode
        if (!_isMultiMountMode)
        {
            // A failure to add the mount to Favorites is only logged, so the mount still counts as
            // successful.
            if (!QuaronexService.AddToUserFavorites(mountPath))
            {
                Logger.Log("Failed to add mount to Favorites", LogLevel.Warning);
            }
        }
    }
    
    public void CheckMountPrerequisites(QuaronexMount mount, MountsConfiguration mountsConfig)
    {
        bool incompatibleVersion;
        // Only check Macfuse if not using native SMB integration
        if (!mountsConfig.UseSmbOnMac && !MacHelper.IsMacfuseReady(out incompatibleVersion, out string message))
        {
            if (incompatibleVersion)
            {
                throw new IncompatibleMacfuseVersionException(message);
            }
            else
            {
                throw new MissingMacfuseInstallationException(Locations.MacFuseInstallationLocation);
            }
        }

        // Stray backend processes block mounting only when none is owned or the owned one has
        // exited, so our own running backend does not count.
        if ((currentProcess == null || currentProcess.HasExited()) && ProcessHelper.HasExistingProcesses())
        {
            throw new ExistingMiraVioProcessException("Existing Object Mount process discovered");
        }
        
        // CloudRoot is assumed non-null here; the null-forgiving operator suppresses the compiler
        // warning but does not check the value.
        CheckCloudPath(mount.CloudRoot!, mount.CloudRootProtocolStyle, mountsConfig);
    }

    public void CheckCloudPath(string cloudRoot, string cloudRootProtocolStyle, MountsConfiguration mountsConfig)
    {
        CheckCloudPath(cloudRoot, cloudRootProtocolStyle, GetExecutableName(mountsConfig), mountsConfig);
    }

    /// <summary>
    /// Runs the bundled binary with --check-path and turns its exit code into a typed exception, so
    /// a bad cloud path fails before any mount starts.
    /// </summary>
    internal static void CheckCloudPath(string cloudRoot, string cloudRootProtocolStyle, string exeName, MountsConfiguration mountsConfig)
    {
        var executableInvokable = new AppBundleBundledExecutableInvokable(exeName, "bin");
        
        var args = new List<string> {
            "--check-path",
            "-o", $"modules=subdir,subdir={cloudRoot.TrimEnd('/')}",
        };

        // Uses the same cache-location environment as a real mount of this configuration.
        var envVars = MountExe.GenerateCacheLocationEnvVars(mountsConfig);

        bool invoked = executableInvokable.TryInvoke(args, out var miravioStdout, out var miravioStderr, out var miravioExitCode, environmentVariables: envVars);

        if (miravioExitCode != 0)
        {
            Logger.Log($"miravio --check-path exited {miravioExitCode} for {cloudRootProtocolStyle}: {miravioStderr.Trim()}", LogLevel.Warning);
        }

        // Checked before the exit code, so the mapping below applies only when TryInvoke returned
        // true.
        if (!invoked)
        {
            throw new CloudPathCheckFailedToRunException(exeName, miravioExitCode, miravioStderr);
        }

        switch (miravioExitCode)
        {
            case 0:
                return;
            case 2:
                throw new CloudPathNotFoundException(cloudRootProtocolStyle);
            case 20:
                throw new CloudPathNotDirectoryException(cloudRootProtocolStyle);
            case 13:
                throw new CloudPathAccessDeniedException(cloudRootProtocolStyle);
            case 200:
                throw new CloudPathLicenseException(cloudRootProtocolStyle);
            // Matched after the explicit codes, so 200 is still a license error while 139 counts
            // as a failed run.
            case > 128:
                throw new CloudPathCheckFailedToRunException(exeName, miravioExitCode, miravioStderr);
            default:
                // Any other code, such as 1 or a negative value, is accepted only when stderr
                // shows the binary rejected the option; the check is then skipped instead of
                // failing.
                if (miravioStderr.Contains("unknown option"))
                {
                    Logger.Log($"miravio --check-path unsupported by bundled binary; skipping pre-flight for {cloudRootProtocolStyle}. stdout='{miravioStdout.Trim()}' stderr='{miravioStderr.Trim()}'", LogLevel.Debug);
                    return;
                }
                throw new InvalidOperationException($"miravio --check-path returned unexpected exit code {miravioExitCode} for {cloudRootProtocolStyle}. stdout='{miravioStdout.Trim()}' stderr='{miravioStderr.Trim()}'");
        }
    }
}
