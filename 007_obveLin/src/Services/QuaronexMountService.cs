using System.Collections.Specialized;
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using obveLin.Models;
using obveLin.Util;

namespace obveLin.Services;

/// <summary>
/// Starts and stops the back-end for each mount as its Enabled flag changes, and keeps the
/// configuration file in step. Mount failures go to the notifications drawer.
/// </summary>
public class QuaronexMountService : IQuaronexMountService
{
    private const int MountReadyTimeoutSeconds = 60;
    private const string MountErrorTag = "background-error:mount";

    private readonly MountConfigService _configService;
    private readonly IPlatformOperations _platform;
    private readonly INotificationService? _notifications;
    private readonly Dictionary<QuaronexMount, CancellationTokenSource> _running = new();
    private readonly List<Action> _collectionChangedHandlers = [];

    public QuaronexMountService(MountConfigService configService, IPlatformOperations platform, INotificationService? notifications = null)
    {
        _configService = configService;
        _platform = platform;
        _notifications = notifications;
        _platform.MountFailed += OnMountFailed;
        Watch(MountsConfig);
    }

    public MountsConfiguration MountsConfig => _configService.MountsConfig;

    /// <summary>
    /// Mounts every mount the configuration has enabled (at start).
    /// </summary>
    public Task MountEnabledMounts() => Task.WhenAll(MountsConfig.Mounts.Where(m => m.Enabled).ToList().Select(Mount));

    public void SaveConfiguration(MountsConfiguration? config = null) => _configService.SaveConfiguration(config);

    public void ReloadConfiguration()
    {
        _configService.ReloadConfiguration();
        Watch(MountsConfig);
        NotifyCollectionChanged();
    }

    public void AddMountsCollectionChangedHandler(Action onChange) => _collectionChangedHandlers.Add(onChange);

    private void NotifyCollectionChanged()
    {
        foreach (var handler in _collectionChangedHandlers) handler();
    }

    private void Watch(MountsConfiguration config)
    {
        config.Mounts.CollectionChanged -= OnMountsChanged;
        config.Mounts.CollectionChanged += OnMountsChanged;
        foreach (var mount in config.Mounts) WatchMount(mount);
    }

    private void WatchMount(QuaronexMount mount)
    {
        mount.PropertyChanged -= OnMountPropertyChanged;
        mount.PropertyChanged += OnMountPropertyChanged;
    }

    private void OnMountsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (QuaronexMount mount in e.NewItems ?? Array.Empty<QuaronexMount>()) WatchMount(mount);
        foreach (QuaronexMount mount in e.OldItems ?? Array.Empty<QuaronexMount>())
        {
            mount.PropertyChanged -= OnMountPropertyChanged;
            if (IsRunning(mount)) _ = Unmount(mount);
        }
        NotifyCollectionChanged();
    }

    private void OnMountPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (sender is not QuaronexMount mount) return;
        if (e.PropertyName == nameof(QuaronexMount.Enabled))
        {
            if (mount.Enabled && !IsRunning(mount)) _ = Mount(mount);
            else if (!mount.Enabled && IsRunning(mount)) _ = Unmount(mount);
        }
        if (e.PropertyName is nameof(QuaronexMount.Enabled) or nameof(QuaronexMount.InProgress)) NotifyCollectionChanged();
    }

    private bool IsRunning(QuaronexMount mount)
    {
        lock (_running) return _running.ContainsKey(mount);
    }

    /// <summary>
    /// Checks the cloud path (licence included), starts the back-end and waits until the mount is
    /// ready; on failure the mount is left disabled and the error is reported.
    /// </summary>
    public async Task Mount(QuaronexMount mount)
    {
        var cts = new CancellationTokenSource();
        lock (_running)
        {
            if (!_running.TryAdd(mount, cts)) return;
        }
        mount.InProgress = true;
        try
        {
            await Task.Run(() => _platform.CheckMountPrerequisites(mount, MountsConfig));
            var exe = new MountExe(_platform.GetExecutableName(MountsConfig), MountsConfig);
            var process = _platform.CreateMountProcess(exe, mount, MountsConfig, cts.Token);
            if (!await _platform.WaitForMountReady(mount.MountPath, process, MountReadyTimeoutSeconds))
            {
                await _platform.Unmount(mount.MountPath, true, true);
                throw new MountProcessDiedException(process.CapturedError ?? $"Couldn't mount \"{mount.MountName}\" at {mount.MountPath}.");
            }
            _platform.OnMountSucceeded(mount.MountPath);
            _notifications?.Dismiss(MountErrorTag, mount.MountName);
            mount.Enabled = true;
        }
        catch (Exception e)
        {
            lock (_running) _running.Remove(mount);
            cts.Dispose();
            mount.Enabled = false;
            Logger.Log($"Mount \"{mount.MountName}\" failed: {e.Message}", LogLevel.Error);
            _notifications?.ReportError("Mount", e, MountErrorTag, mount.MountName);
        }
        finally
        {
            mount.InProgress = false;
            SaveConfiguration();
        }
    }

    public Task Unmount(QuaronexMount mount) => StopMount(mount, false);

    public Task ForceUnmount(QuaronexMount mount) => StopMount(mount, true);

    private async Task StopMount(QuaronexMount mount, bool force)
    {
        CancellationTokenSource? cts;
        int running;
        lock (_running)
        {
            _running.Remove(mount, out cts);
            running = _running.Count;
        }
        mount.InProgress = true;
        try
        {
            await _platform.Unmount(mount.MountPath, force, running == 0);
            cts?.Cancel();
            cts?.Dispose();
            mount.Enabled = false;
        }
        catch
        {
            if (cts != null) lock (_running) _running[mount] = cts;
            throw;
        }
        finally
        {
            mount.InProgress = false;
            SaveConfiguration();
        }
    }

    /// <summary>
    /// Stops every back-end process; the mounts stay enabled in the configuration so they come
    /// back at the next start.
    /// </summary>
    public void UnmountAllForShutdown()
    {
        List<QuaronexMount> mounts;
        lock (_running) mounts = _running.Keys.ToList();
        foreach (var mount in mounts)
        {
            try
            {
                _platform.Unmount(mount.MountPath, false, true).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                Logger.Log($"Unmounting \"{mount.MountName}\" at shutdown failed: {e.Message}", LogLevel.Warning);
            }
            lock (_running)
            {
                _running.Remove(mount, out var cts);
                cts?.Dispose();
            }
        }
    }

    private void OnMountFailed(object? sender, MountFailedEventArgs e)
    {
        QuaronexMount? mount;
        lock (_running) mount = _running.Keys.FirstOrDefault(m => m.MountPath == e.MountPath);
        if (mount == null) return;
        lock (_running) _running.Remove(mount);
        mount.Enabled = false;
        _notifications?.ReportError("Mount", new MountProcessDiedException(
            $"The mount \"{mount.MountName}\" stopped unexpectedly (PID {e.ProcessId}).{(e.Reason != null ? "\n" + e.Reason : "")}"),
            MountErrorTag, mount.MountName);
        SaveConfiguration();
    }
}
