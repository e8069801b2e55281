/*
 * Implements the mount service interface without touching any real mounts. Configuration, shutdown
 * and change-handler methods do nothing, while Unmount and ForceUnmount record a call count and
 * the last mount passed in, so tests can check them.
 */
using System.Threading.Tasks;
using obveLin.Models;
using obveLin.Services;
using System;

namespace obveLin.ViewModels;

public class MockQuaronexMountService : IQuaronexMountService
{
    public void SaveConfiguration(MountsConfiguration? config = null)
    {
    }

    public void ReloadConfiguration()
    {
    }

    public MountsConfiguration MountsConfig { get; } = new MountsConfiguration();
    public void UnmountAllForShutdown()
    {
        
    }
    public int UnmountCallCount { get; private set; }
    public QuaronexMount? LastUnmountedMount { get; private set; }

    /// <summary>
    /// Completes synchronously. Repeated calls overwrite LastUnmountedMount.
    /// </summary>
    public Task Unmount(QuaronexMount mount)
    {
        UnmountCallCount++;
        LastUnmountedMount = mount;
        return Task.CompletedTask;
    }

    public int ForceUnmountCallCount { get; private set; }
    public QuaronexMount? LastForceUnmountedMount { get; private set; }

    /// <summary>
    /// Tracked separately from Unmount, so a test can tell which path was taken.
    /// </summary>
    public Task ForceUnmount(QuaronexMount mount)
    {
        ForceUnmountCallCount++;
        LastForceUnmountedMount = mount;
        return Task.CompletedTask;
    }

    public void AddMountsCollectionChangedHandler(Action onChange)
    {

    }
}
