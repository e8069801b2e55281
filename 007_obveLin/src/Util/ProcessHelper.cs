/*
 * Finds backend processes and mounts left over from an earlier run and, after asking the user
 * through modal message boxes, unmounts or kills them. KillExistingBackendProcesses is the entry
 * point. On macOS it lists mounted drives, asks diskutil to unmount them, then loops offering
 * check again, force unmount or kill. On Windows it soft-kills matching processes, then loops
 * offering check again or kill. Each procedure returns whether to go on and whether the user
 * already picked a forceful option, which skips the generic kill confirmation. Dialog results are
 * matched against literal button names, so a renamed button must be renamed in the comparisons
 * too.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using obveLin.Services;
using Microsoft.Extensions.Logging;
using MsBox.Avalonia;
using MsBox.Avalonia.Dto;
using MsBox.Avalonia.Models;
namespace obveLin.Util;

public static class ProcessHelper
{
    /// <summary>
    /// Gives the name without an extension, because Process.GetProcessesByName expects bare names;
    /// on Windows the split drops ".exe", so both branches yield the same base name.
    /// </summary>
    private static string ProcessName()
    {
        if (!WindowsHelper.IsOSWindows) return "miravio";

        var parts = "miravio.exe".Split('.');
        return parts[0];
    }

    private static Process[] GetExistingProcesses(string processName)
    {
        return Process.GetProcessesByName(processName);
    }

    /// <summary>
    /// The caller owns the returned Process objects and must dispose them; callers here wrap the
    /// array in ProcessSnapshot for that.
    /// </summary>
    public static Process[] GetExistingProcesses()
    {
        var miravioProcesses = GetExistingProcesses(ProcessName());

        // Only macOS also runs a "miravio-smb" process, so only there is a second lookup added.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return miravioProcesses;

        Process[]? miravioSmbProcesses = null;
        // If the second lookup or the concatenation throws, the first array's handles are disposed
        // before rethrowing. The second array may still be null at that point, which DisposeAll
        // accepts.
        try
        {
            miravioSmbProcesses = GetExistingProcesses("miravio-smb");
            return miravioProcesses.Concat(miravioSmbProcesses).ToArray();
        }
        catch
        {
            DisposeAll(miravioProcesses);
            DisposeAll(miravioSmbProcesses);
            throw;
        }
    }

    /// <summary>
    /// Only the count matters here, so the handles are disposed as soon as the answer is known.
    /// </summary>
    public static bool HasExistingProcesses()
    {
        using var snapshot = new ProcessSnapshot(GetExistingProcesses());
        return snapshot.Any;
    }

    /// <summary>
    /// Each failure is swallowed so one bad handle does not stop the rest from being disposed.
    /// </summary>
    private static void DisposeAll(Process[]? processes)
    {
        if (processes == null) return;
        foreach (var p in processes)
        {
            try
            {
                p.Dispose();
            }
            catch (Exception)
            {
                // Ignored
            }
        }
    }

    /// <summary>
    /// Only the Process in each pair is disposed; the wait tasks are left alone.
    /// </summary>
    private static void DisposeAllTaskProcesses(List<Tuple<Task, Process>>? taskProcesses)
    {
        if (taskProcesses == null) return;
        foreach (var tp in taskProcesses)
        {
            try
            {
                tp.Item2.Dispose();
            }
            catch (Exception)
            {
                // Ignored
            }
        }
    }

    /// <summary>
    /// Owns the array it is given: disposing the snapshot disposes every Process in it, so
    /// Processes must not be touched after Dispose.
    /// </summary>
    private sealed class ProcessSnapshot : IDisposable
    {
        public Process[] Processes { get; }
        public bool Any => Processes.Length > 0;

        public ProcessSnapshot(Process[] processes)
        {
            Processes = processes;
        }

        public void Dispose()
        {
            foreach (var p in Processes)
            {
                try
                {
                    p.Dispose();
                }
                catch (Exception)
                {
                    // Ignored
                }
            }
        }
    }

    /// <summary>
    /// Runs the dialog on the UI thread and returns the clicked button's name. The caller treats
    /// any result other than "Unmount all", including a dismissed dialog, as cancel.
    /// </summary>
    private static async Task<string?> MacRequestUnmount(List<string> drives)
    {
        return await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            var msgBoxCustomParams = new MessageBoxCustomParams
            {
                ContentTitle = $"{drives.Count} old mount{(drives.Count > 1 ? "s" : "")} discovered",
                ContentMessage = $"Existing mount{(drives.Count > 1 ? "s" : "")} at:\n\n{string.Join("\n", drives)}\n\n"
                                 + "It is possible they are engaged in long-running requests or they are faulty.\n\n"
                                 + "Proceed to request unmount?",
                ButtonDefinitions = new[]
                {
                    new ButtonDefinition { Name = "Cancel", IsCancel = true },
                    new ButtonDefinition { Name = "Unmount all" }
                }
            };
            var msgBox = MessageBoxManager.GetMessageBoxCustom(msgBoxCustomParams);
            // Shows the box modal to the main window when the app has a desktop lifetime with one;
            // otherwise it opens as a standalone window.
            if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime
                    { MainWindow: not null } desktop)
                return await msgBox.ShowWindowDialogAsync(desktop.MainWindow);
            return await msgBox.ShowAsync();
        });
    }

    /// <summary>
    /// The four button names are matched in MacForceUnmountLoop; "Check again" re-lists the drives
    /// and shows this dialog again.
    /// </summary>
    private static async Task<string?> MacRequestForceUnmount(List<string> drives)
    {
        return await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            var msgBoxCustomParams = new MessageBoxCustomParams
            {
                ContentTitle = "Mount has not unmounted",
                ContentMessage = $"{drives.Count} mount{(drives.Count > 1 ? "s" : "")} either failed to unmount or not responding to unmount requests.\n"
                                 + "It is possible they are engaged in long-running requests or they are faulty.\n"
                                 + $"Mounts at:\n\n{string.Join("\n", drives)}\n\n"
                                 + "You can wait and check again, try to unmount them by force, or force kill the associated processes.\n"
                                 + "Warning: force unmounting and killing Object Mount processes can lead to loss or corruption of data that\n"
                                 + "has not yet been persisted to the cloud. Killing the process can lead to a bad state, requiring\n"
                                 + "a restart of your computer..",
                ButtonDefinitions = new[]
                {
                    new ButtonDefinition { Name = "Cancel", IsCancel = true },
                    new ButtonDefinition { Name = "Check again" },
                    new ButtonDefinition { Name = "Force unmount all" },
                    new ButtonDefinition { Name = "Kill processes" }
                }
            };
            var msgBox = MessageBoxManager.GetMessageBoxCustom(msgBoxCustomParams);
            if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime
                    { MainWindow: not null } desktop)
                return await msgBox.ShowWindowDialogAsync(desktop.MainWindow);
            return await msgBox.ShowAsync();
        });
    }

    /// <summary>
    /// Lists process IDs rather than mount paths. CloseOnClickAway is false, so a click outside the
    /// box does not dismiss it.
    /// </summary>
    private static async Task<string?> WindowsRequestUnmount(Process[] existingProcesses, string processName)
    {
        return await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            var msgBoxCustomParams = new MessageBoxCustomParams
            {
                ContentTitle = $"{existingProcesses.Length} old {processName} process{(existingProcesses.Length <= 1 ? "" : "es")} still running",
                ContentMessage =
                    $"Existing mount process{(existingProcesses.Length > 1 ? "es" : "")} with ID{(existingProcesses.Length > 1 ? "s" : "")}:\n\n" +
                    $"{string.Join("\n", existingProcesses.Select(x => x.Id))}\n\n" +
                    "It is possible they are engaged in long-running requests or they are faulty.\nProceed to unmount?",
                ButtonDefinitions = new[]
                {
                    new ButtonDefinition
                    {
                        Name = "Cancel",
                        IsCancel = true
                    },
                    new ButtonDefinition
                    {
                        Name = "Unmount all"
                    }
                },
                CloseOnClickAway = false
            };
            var msgBox = MessageBoxManager.GetMessageBoxCustom(msgBoxCustomParams);

            if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime
                    { MainWindow: not null } desktop)
                return await msgBox.ShowWindowDialogAsync(desktop.MainWindow);

            return await msgBox.ShowAsync();
        });
    }

    /// <summary>
    /// WindowsConfirmKillLoop re-shows this on "Check again"; "Kill" hands the kill to the caller
    /// instead of killing here.
    /// </summary>
    private static async Task<string?> WindowsRequestKill(Process[] existingProcesses, string processName)
    {
        return await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            // Request kill the process
            var msgBoxCustomParams = new MessageBoxCustomParams
            {
                ContentTitle = $"{existingProcesses.Length} old {processName} process{(existingProcesses.Length <= 1 ? "" : "es")} still running.",
                ContentMessage =
                    $"You can wait and check again or kill the associated processes.\nWarning: killing Object Mount processes can lead to loss or corruption of data that has not yet been persisted to the cloud.\nKilling the process can lead to a bad state, requiring a restart of your computer.",
                ButtonDefinitions = new[]
                {
                    new ButtonDefinition
                    {
                        Name = "Cancel",
                        IsCancel = true
                    },
                    new ButtonDefinition
                    {
                        Name = "Check again"
                    },
                    new ButtonDefinition
                    {
                        Name = "Kill"
                    }
                }
            };
            var msgBox = MessageBoxManager.GetMessageBoxCustom(msgBoxCustomParams);
            if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime
                    { MainWindow: not null } desktop)
                return await msgBox.ShowWindowDialogAsync(desktop.MainWindow);

            return await msgBox.ShowAsync();
        });
    }

    /// <summary>
    /// Used only when no earlier step already made the user choose a forceful option.
    /// </summary>
    private static async Task<string?> GenericConfirmKill(Process[] existingProcesses, string processName)
    {
        return await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            // Confirm kill process
            var msgBoxCustomParams = new MessageBoxCustomParams
            {
                ContentTitle = $"{existingProcesses.Length} old {processName} process{(existingProcesses.Length <= 1 ? "" : "es")} still running.",
                ContentMessage =
                    $"Warning: killing Object Mount processes can lead to loss or corruption of data that has not yet been persisted to the cloud.\nKilling the process can lead to a bad state, requiring a restart of your computer.",
                ButtonDefinitions = new[]
                {
                    new ButtonDefinition
                    {
                        Name = "Cancel",
                        IsCancel = true
                    },
                    new ButtonDefinition
                    {
                        Name = "Kill"
                    }
                }
            };
            var msgBox = MessageBoxManager.GetMessageBoxCustom(msgBoxCustomParams);

            if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime
                    { MainWindow: not null } desktop)
                return await msgBox.ShowWindowDialogAsync(desktop.MainWindow);

            return await msgBox.ShowAsync();
        });
    }

    /// <summary>
    /// Starts one diskutil process per drive without waiting for them. The action is split into
    /// separate arguments, so force gives "unmount", "force", drive. Each task ends when its
    /// process exits or the token is cancelled, and the caller owns the returned processes.
    /// </summary>
    private static List<Tuple<Task, Process>> LaunchDiskutilUnmounts(IExecutableInvokable diskutilCmd, List<string> drives,
        bool force, CancellationToken ct)
    {
        var tasks = new List<Tuple<Task, Process>>();
        var action = force ? "unmount force" : "unmount";
        foreach (var drive in drives)
        {
            Logger.Log($"{(force ? "Force unmounting" : "Unmounting")} old mount at '{drive}'");
            var process = diskutilCmd.Invoke([..action.Split(' '), drive], out _, out _);
            var connTask = process.WaitForExitAsync(ct);
            tasks.Add(new Tuple<Task, Process>(connTask, process));
        }

        return tasks;
    }

    /// <summary>
    /// Counts a task as incomplete if its wait was cancelled or faulted, the process is still
    /// running, or it exited nonzero; for example, a diskutil exiting with 1 counts. ExitCode is
    /// read only after HasExited is true, because || short-circuits.
    /// </summary>
    private static bool AnyTaskIncomplete(List<Tuple<Task, Process>> tasks)
    {
        return tasks.Any(t => t.Item1.Status == TaskStatus.Running || !t.Item1.IsCompletedSuccessfully ||
                              !t.Item2.HasExited || t.Item2.ExitCode != 0);
    }

    /// <summary>
    /// Tries every process even after one throws. Only the last exception is logged, and any
    /// exception makes the result false. The 10 s WaitForExit result is not checked, so a timeout
    /// alone is not a failure.
    /// </summary>
    private static bool KillAllProcesses(Process[] processes)
    {
        Exception? lastException = null;
        foreach (var p in processes)
            try
            {
                p.Kill();
                p.WaitForExit(TimeSpan.FromSeconds(10));
            }
            catch (Exception ex)
            {
                lastException = ex;
            }

        if (lastException != null)
            Logger.Log("Failed to kill process: " + lastException.Message, LogLevel.Error);

        return lastException == null;
    }

    /// <summary>
    /// Runs after a hard kill to force-unmount whatever drives are still listed, waiting up to 10
    /// s. On failure it cancels the pending waits, logs, and returns false.
    /// </summary>
    private static async Task<bool> ForceUnmountRemainingMacMounts()
    {
        var remainingDrives = MacHelper.ListMountedDrives();
        if (!remainingDrives.Any()) return true;

        var diskutilCmd = new PathResolvedExecutableInvokable("diskutil");
        var cts = new CancellationTokenSource();
        try
        {
            var tasks = LaunchDiskutilUnmounts(diskutilCmd, remainingDrives, true, cts.Token);
            try
            {
                if (!tasks.Any()) return true;

                WaitForAll(tasks, TimeSpan.FromSeconds(10));
                if (!AnyTaskIncomplete(tasks)) return true;

                await cts.CancelAsync();
                Logger.Log("Failed to force unmount after killing processes, please clean up remaining mounts.", LogLevel.Error);
                return false;
            }
            finally
            {
                // Runs before the outer finally, so process handles are released before the token
                // source they wait on is disposed.
                DisposeAllTaskProcesses(tasks);
            }
        }
        finally
        {
            cts.Dispose();
        }
    }

    /// <summary>
    /// Blocks the calling thread, even from async callers. It pauses 0.2 s, then waits up to the
    /// timeout. The WaitAll result is ignored and exceptions from cancelled or faulted waits are
    /// swallowed, because AnyTaskIncomplete judges the outcome afterwards.
    /// </summary>
    private static void WaitForAll(List<Tuple<Task, Process>> tasks, TimeSpan timeout)
    {
        if (tasks.Count == 0) return;
        Thread.Sleep(TimeSpan.FromSeconds(0.2));
        try
        {
            Task.WaitAll(tasks.Select(t => t.Item1).ToArray(), timeout);
        }
        catch (AggregateException)
        {
            // Swallow unmount request task cancelling
        }
    }

    /// <summary>
    /// Returns Continue false only when the user cancels. DidForceUnmount true means the user
    /// already accepted a forceful option.
    /// </summary>
    private static async Task<(bool Continue, bool DidForceUnmount)> DoMacUnmountAndForceProcedure()
    {
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            return (Continue: true, DidForceUnmount: false);

        var drives = MacHelper.ListMountedDrives();
        if (!drives.Any()) return (Continue: true, DidForceUnmount: false);

        var result = await MacRequestUnmount(drives);
        // Anything but "Unmount all" aborts the whole kill procedure, not just the unmount.
        if (result != "Unmount all") return (Continue: false, DidForceUnmount: false);

        var diskutilCmd = new PathResolvedExecutableInvokable("diskutil");
        var softCts = new CancellationTokenSource();
        try
        {
            var tasks = LaunchDiskutilUnmounts(diskutilCmd, drives, false, softCts.Token);
            if (tasks.Any())
            {
                bool allUnmounted;
                try
                {
                    WaitForAll(tasks, TimeSpan.FromSeconds(30));
                    // Needs both a clean diskutil exit for every drive and an empty drive listing;
                    // if either fails, the force loop runs.
                    allUnmounted = !AnyTaskIncomplete(tasks) && !MacHelper.ListMountedDrives().Any();
                }
                finally
                {
                    DisposeAllTaskProcesses(tasks);
                }

                if (allUnmounted)
                    return (Continue: true, DidForceUnmount: false);

                // The soft token is passed on so the force path can cancel any soft-unmount waits
                // still pending.
                return await MacForceUnmountLoop(diskutilCmd, softCts);
            }
            return (Continue: true, DidForceUnmount: false);
        }
        finally
        {
            softCts.Dispose();
        }
    }

    /// <summary>
    /// Re-lists drives on each pass and returns as soon as none remain, since mounts may finish
    /// unmounting while the dialog is open.
    /// </summary>
    private static async Task<(bool Continue, bool DidForceUnmount)> MacForceUnmountLoop(
        IExecutableInvokable diskutilCmd, CancellationTokenSource softCts)
    {
        while (true)
        {
            var remainingDrives = MacHelper.ListMountedDrives();
            if (!remainingDrives.Any()) return (Continue: true, DidForceUnmount: false);

            var forceResult = await MacRequestForceUnmount(remainingDrives);
            if (forceResult == "Force unmount all")
            {
                await softCts.CancelAsync();
                using var forceCts = new CancellationTokenSource();

                var forceTasks = LaunchDiskutilUnmounts(diskutilCmd, remainingDrives, true, forceCts.Token);
                try
                {
                    if (forceTasks.Any())
                    {
                        WaitForAll(forceTasks, TimeSpan.FromSeconds(10));
                        if (AnyTaskIncomplete(forceTasks))
                        {
                            await forceCts.CancelAsync();
                            // Leaves the force dialog up for another choice instead of giving up
                            // after one failed attempt.
                            continue; // show the force-unmount dialog again
                        }
                    }
                }
                finally
                {
                    DisposeAllTaskProcesses(forceTasks);
                }

                // Reached when every forced unmount exited cleanly within 10 s.
                return (Continue: true, DidForceUnmount: true);
            }
            // Returns without unmounting; the caller then hard-kills the processes and calls
            // ForceUnmountRemainingMacMounts.
            if (forceResult == "Kill processes")
                return (Continue: true, DidForceUnmount: true);

            if (forceResult == "Check again")
                continue;

            // Cancel or a dismissed dialog.
            return (Continue: false, DidForceUnmount: false);
        }
    }

    /// <summary>
    /// The snapshot is disposed before the confirm loop, so no handles are held across the loop's
    /// dialogs.
    /// </summary>
    private static async Task<(bool Continue, bool DidForceUnmount)> DoWindowsUnmountAndForceProcedure()
    {
        if (!WindowsHelper.IsOSWindows) return (Continue: true, DidForceUnmount: false);

        var processName = ProcessName();

        using (var snapshot = new ProcessSnapshot(GetExistingProcesses(processName)))
        {
            if (snapshot.Any)
            {
                var result = await WindowsRequestUnmount(snapshot.Processes, processName);
                if (result != "Unmount all") return (Continue: false, DidForceUnmount: false);

                // Waits up to 30 s; whatever is still running is found again by the loop's fresh
                // lookup.
                SoftKillAndWait(snapshot.Processes, TimeSpan.FromSeconds(30));
            }
        }

        return await WindowsConfirmKillLoop(processName);
    }

    /// <summary>
    /// An InvalidOperationException is taken to mean the process is already gone. Only processes
    /// still running are waited on, and other failures are logged but do not stop the loop.
    /// </summary>
    private static void SoftKillAndWait(Process[] processes, TimeSpan timeout)
    {
        using var cts = new CancellationTokenSource();
        var tasks = new List<Tuple<Task, Process>>();
        foreach (var p in processes)
        {
            try
            {
                WindowsHelper.SoftKillProcess(p);
                if (!p.HasExited)
                    tasks.Add(new Tuple<Task, Process>(p.WaitForExitAsync(cts.Token), p));
            }
            catch (InvalidOperationException)
            {
                /* Already exiting */
            }
            catch (Exception)
            {
                Logger.Log("Failed to soft kill WinFSP process", LogLevel.Error);
            }
        }

        WaitForAll(tasks, timeout);
    }

    /// <summary>
    /// Takes a fresh snapshot each pass and disposes it at the end of that pass. With no processes
    /// left, it continues without asking.
    /// </summary>
    private static async Task<(bool Continue, bool DidForceUnmount)> WindowsConfirmKillLoop(string processName)
    {
        while (true)
        {
            using var snapshot = new ProcessSnapshot(GetExistingProcesses(processName));
            if (!snapshot.Any) return (Continue: true, DidForceUnmount: false);

            var result = await WindowsRequestKill(snapshot.Processes, processName);
            if (result == "Kill")
                return (Continue: true, DidForceUnmount: true);

            if (result == "Check again")
                continue;

            return (Continue: false, DidForceUnmount: false);
        }
    }

    /// <summary>
    /// Returns true only if no matching processes remain afterwards, and on macOS also no mounted
    /// drives. Linux passes through the Windows procedure, which returns at once, so it goes
    /// straight to the generic confirmation.
    /// </summary>
    public static async Task<bool> KillExistingBackendProcesses()
    {
        var (shouldContinue, skipKillConfirmation) = RuntimeInformation.IsOSPlatform(OSPlatform.OSX)
            ? await DoMacUnmountAndForceProcedure()
            : await DoWindowsUnmountAndForceProcedure();

        if (!shouldContinue) return false;

        var processName = ProcessName();
        // On macOS this lookup also picks up the extra process, although the dialog title names
        // only the base process.
        using (var snapshot = new ProcessSnapshot(GetExistingProcesses()))
        {
            if (snapshot.Any)
            {
                if (!skipKillConfirmation)
                {
                    var confirmedKill = await GenericConfirmKill(snapshot.Processes, processName);
                    if (confirmedKill != "Kill") return false;
                }

                if (!KillAllProcesses(snapshot.Processes)) return false;

                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    // Killing processes can leave mounts behind on macOS, so they are
                    // force-unmounted here.
                    if (!await ForceUnmountRemainingMacMounts()) return false;
                }
            }
        }

        // A fresh lookup, because the kill results alone do not prove that nothing restarted or
        // survived.
        using var finalCheck = new ProcessSnapshot(GetExistingProcesses());
        return RuntimeInformation.IsOSPlatform(OSPlatform.OSX)
            ? MacHelper.ListMountedDrives().Count == 0 && !finalCheck.Any
            : !finalCheck.Any;
    }
}
