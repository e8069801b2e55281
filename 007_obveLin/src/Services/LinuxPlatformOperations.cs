using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using obveLin.Models;
using obveLin.Util;

namespace obveLin.Services;

/// <summary>
/// Linux: one foreground FUSE back-end process per mount; it is ready once the mount folder carries
/// the user.om.fuseReady attribute, and it unmounts when stopped.
/// </summary>
public class LinuxPlatformOperations : IPlatformOperations
{
    private readonly ConcurrentDictionary<string, ForegroundProcess> processes = new();
    public event EventHandler<MountFailedEventArgs>? MountFailed;

    public string GetExecutableName(MountsConfiguration mountsConfig) => "miravio";

    public ForegroundProcess CreateMountProcess(MountExe exe, QuaronexMount mount, MountsConfiguration mountsConfig, CancellationToken cancellationToken)
    {
        if (processes.TryRemove(mount.MountPath, out var previous))
        {
            previous.Dispose();
        }
        var config = new MacfuseProcessConfig
        {
            RunSingleThreaded = mountsConfig.SingleThreaded,
            FilesystemLogging = mountsConfig.FilesystemLogging,
            IsReadOnly = mount.ReadOnly,
        };
        ProcessStartInfo startInfo = exe.DefaultStartInfo();
        var process = new ForegroundMacfuseProcess(startInfo, mount.MountPath, mount.CloudRoot ?? "/quaronex/", mount.MountName, config, cancellationToken);
        string mountPath = mount.MountPath;
        process.ProcessExited += (sender, e) =>
        {
            if (!e.WasUnexpected) return;
            Logger.Log($"Mount process failed unexpectedly at {mountPath}", LogLevel.Error);
            MountFailed?.Invoke(this, new MountFailedEventArgs(mountPath, e.ProcessId, (sender as ForegroundProcess)?.CapturedError));
        };
        processes[mount.MountPath] = process;
        return process;
    }

    public async Task<bool> WaitForMountReady(string mountPath, ForegroundProcess process, int timeoutSeconds)
    {
        for (int waited = 0; !process.HasExited() && waited < timeoutSeconds * 4; waited++)
        {
            try
            {
                if (Directory.Exists(mountPath) && QuaronexService.GetXAttr(mountPath, "user.om.fuseReady") != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Mount not ready at {mountPath}: {ex.Message}", LogLevel.Trace);
            }
            await Task.Delay(250);
        }
        Logger.Log(process.HasExited() ? "Mount process died before it was ready" : "Mount not ready before time out", LogLevel.Error);
        return false;
    }

    public Task Unmount(string mountPath, bool force, bool isLastMount)
    {
        if (!processes.TryRemove(mountPath, out var process))
        {
            return Task.CompletedTask;
        }
        return Task.Run(() =>
        {
            process.ExpectedExit = true;
            if (force)
            {
                try { process.BaseProcess?.Kill(); } catch (InvalidOperationException) { }
            }
            process.Stop();
            process.Dispose();
        });
    }

    public void OnMountSucceeded(string mountPath)
    {
    }

    public void CheckMountPrerequisites(QuaronexMount mount, MountsConfiguration mountsConfig)
    {
        if (Directory.Exists(mount.MountPath) && Directory.EnumerateFileSystemEntries(mount.MountPath).Any())
        {
            throw new MountDirectoryNotEmptyException($"Couldn't mount \"{mount.MountName}\": {mount.MountPath} is not empty.");
        }
        CheckCloudPath(mount.CloudRoot!, mount.CloudRootProtocolStyle, mountsConfig);
    }

    public void CheckCloudPath(string cloudRoot, string cloudRootProtocolStyle, MountsConfiguration mountsConfig)
    {
        MacPlatformOperations.CheckCloudPath(cloudRoot, cloudRootProtocolStyle, GetExecutableName(mountsConfig), mountsConfig);
    }
}
