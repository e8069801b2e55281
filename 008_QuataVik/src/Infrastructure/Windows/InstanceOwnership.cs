using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace QuataVik.Infrastructure.Windows
{
    /// <summary>Who currently owns the single-instance mutex, and how a later launch can replace them.</summary>
    public sealed record InstanceOwner(int ProcessId, DateTime StartedUtc, string PipeName, bool IsDaemon = false)
    {
        /// <summary>Snapshot of the running process, including the exact start time the operating system knows.</summary>
        public static InstanceOwner ForCurrentProcess(string pipeName, bool isDaemon = false)
        {
            using var current = Process.GetCurrentProcess();
            return new InstanceOwner(current.Id, current.StartTime.ToUniversalTime(), pipeName, isDaemon);
        }

        /// <summary>The process that once launched Propojka may since have exited and let a different one reuse its id.</summary>
        public bool IsAlive()
        {
            try
            {
                using var process = Process.GetProcessById(ProcessId);
                // A process id alone can be reused after the owner exits, so the recorded start
                // time must also match. The two-second tolerance absorbs rounding between the
                // saved stamp and the value read back here.
                return !process.HasExited && Math.Abs((process.StartTime.ToUniversalTime() - StartedUtc).TotalSeconds) < 2;
            }
            catch (Exception)
            {
                // A process that is gone, or cannot be inspected, is treated as not the owner.
                return false;
            }
        }
    }

    /// <summary>Durable handoff used when a second launch cannot talk to a living owner.</summary>
    public static class InstanceOwnership
    {
        private static string StateDirectory => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Torterex",
            "Propojka");

        /// <summary>The last launch stamp written by the instance that owns the mutex.</summary>
        public static string RecordPath => Path.Combine(StateDirectory, "instance-owner.json");

        /// <summary>Invocations whose caller gave up waiting for the owner.</summary>
        public static string QueuePath => Path.Combine(StateDirectory, "pending-invocations.jsonl");

        /// <summary>Advertises the current owner process.</summary>
        public static void Save(InstanceOwner owner)
        {
            try
            {
                Directory.CreateDirectory(StateDirectory);
                // Overwrites any earlier record, so only the latest owner is advertised. A write
                // failure is swallowed and simply leaves no usable record behind.
                File.WriteAllText(RecordPath, JsonSerializer.Serialize(owner));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Reads the last owner identity. Missing or corrupt state is identical to having no owner.</summary>
        public static InstanceOwner TryRead()
        {
            try
            {
                // A record whose JSON does not parse is caught below and counts as no owner, the
                // same as a missing file.
                return File.Exists(RecordPath)
                    ? JsonSerializer.Deserialize<InstanceOwner>(File.ReadAllText(RecordPath))
                    : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Releases an identity after its process has exited.</summary>
        public static void Clear()
        {
            try { File.Delete(RecordPath); }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The round-trip "O" format keeps the full precision and the kind of the time, so a stamp
        /// written here parses back to the same instant under any culture.
        /// </summary>
        public static string FormatStamp(DateTime value) => value.ToString("O", CultureInfo.InvariantCulture);
    }

    internal static class InstanceMessages
    {
        /// <summary>UI language following the operating system preference - Czech when the UI language is Czech</summary>
        private static bool Czech =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.Equals("cs", StringComparison.OrdinalIgnoreCase);

        public static string StuckTitle => Czech
            ? "Propojka neodpovídá"
            : "Propojka is not responding";

        public static string StuckBody => Czech
            ? "Spuštěná instance Propojky přestala reagovat, takže se nový požadavek nedoručil.\n\nUkončit běžící instanci a pokračovat?"
            : "The running Propojka instance stopped responding, so the new request could not be delivered.\n\nClose the running instance and continue?";

        public static string QuitFailedTitle => Czech
            ? "Propojku nelze ukončit"
            : "Propojka could not be closed";

        public static string QuitFailedBody => Czech
            ? "Instance stále běží. Zkuste ji ukončit v Správci úloh a akci zopakujte."
            : "The instance is still running. Close it from Task Manager and repeat the action.";

        public static string DaemonStuckTitle => Czech
            ? "Služba Propojky neodpovídá"
            : "Propojka background service is not responding";

        public static string DaemonStuckBody => Czech
            ? "Propojka běží jako služba na pozadí a přestala odpovídat, takže nový požadavek nelze doručit.\n\nRestartovat službu a pokračovat?"
            : "Propojka is running as a background service and stopped responding, so the new request cannot be delivered.\n\nRestart the service and continue?";
    }

    /// <summary>Detects owners that answer nothing and offers to replace them deliberately.</summary>
    public static class InstanceRecovery
    {
        [DllImport("user32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
        private static extern int MessageBox(IntPtr handle, string text, string caption, uint type);
        /// <summary>User-visible diagnosis that a single polite request cannot clear.</summary>
        [SuppressMessage(
            "Major Code Smell",
            "S1067:Expressions should not be too complex",
            Justification = "The condition is the complete set of answerless-but-alive probes.")]
        public static bool ShouldOfferQuit(InstanceProbe probe) => probe is InstanceProbe.Busy or InstanceProbe.Unresponsive;

        /// <summary>Recognises a later direct launch that must first free the fixed background-service pipe.</summary>
        public static bool ShouldRunAsDaemon(bool launchedAsDaemon, InstanceOwner owner) => launchedAsDaemon || (owner?.IsDaemon ?? false);

        /// <summary>
        /// Asks the owner to exit, verifies by probing rather than assuming, and only then kills the process.
        /// The confirmation is injected (callable on the UI thread) so this core stays headless-testable. An owner
        /// that answers that it is still alive is left running.
        /// </summary>
        public static async Task<bool> QuitStuckInstanceAsync(
            int processId,
            string pipeName,
            Func<bool> confirm = null,
            CancellationToken token = default)
        {
            // An injected confirmation wins over the message box. Without one, only Windows can
            // say yes, so on other platforms the owner is never stopped.
            if (!(confirm?.Invoke() ?? ConfirmWithMessageBox()))
            {
                return false;
            }

            var client = new InstanceChannelClient(pipeName, 2000);
            var answer = await client.SendAsync("QUIT", null, token).ConfigureAwait(false);
            // An owner that answers it is still alive is left running and is not killed.
            if (string.Equals(answer.Reply, "ALIVE", StringComparison.Ordinal))
            {
                return false;
            }

            // Gives a polite exit about 3 seconds to finish, 20 checks 150 ms apart, before the
            // process is forced to stop.
            for (var attempt = 0; attempt < 20; attempt++)
            {
                if (!IsRunning(processId))
                {
                    return true;
                }
                await Task.Delay(150, token).ConfigureAwait(false);
            }

            try
            {
                using var process = Process.GetProcessById(processId);
                // Only the owner process is killed, not its children.
                process.Kill(entireProcessTree: false);
                process.WaitForExit(3000);
            }
            catch (Exception)
            {
            }

            // Success is judged from the process table, not from the kill call, so a kill that
            // threw still counts if the process is gone.
            return !IsRunning(processId);
        }

        /// <summary>
        /// True only while a process with this id exists and has not exited. Any lookup failure
        /// reads as not running.
        /// </summary>
        public static bool IsRunning(int processId)
        {
            try
            {
                using var process = Process.GetProcessById(processId);
                return !process.HasExited;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool ConfirmWithMessageBox() => ConfirmWithMessageBox(
            InstanceMessages.StuckBody,
            InstanceMessages.StuckTitle);

        /// <summary>
        /// Stops the wedged daemon because its caller's deadline elapsed, not because the user's invocation found
        /// nothing to show. Any ordinary direct GUI instance keeps the regular recovery path and its wording.
        /// </summary>
        public static async Task<bool> RestartWedgedDaemonAsync(
            int processId,
            string pipeName,
            Func<bool> confirm = null,
            CancellationToken token = default)
        {
            // Same confirmation rule as the regular path, but with the background-service wording.
            if (!(confirm?.Invoke() ?? ConfirmWithMessageBox(
                InstanceMessages.DaemonStuckBody,
                InstanceMessages.DaemonStuckTitle)))
            {
                return false;
            }

            var client = new InstanceChannelClient(pipeName, 1200);
            // The reply is ignored here: a wedged daemon is restarted even if it answers, unlike
            // an ordinary GUI owner.
            await client.SendAsync("QUIT", null, token).ConfigureAwait(false);
            // A shorter grace period than the GUI path: 10 checks 150 ms apart, about 1.5 seconds.
            for (var attempt = 0; attempt < 10; attempt++)
            {
                if (!IsRunning(processId))
                {
                    return true;
                }
                await Task.Delay(150, token).ConfigureAwait(false);
            }

            try
            {
                using var process = Process.GetProcessById(processId);
                process.Kill(entireProcessTree: false);
                process.WaitForExit(3000);
            }
            catch (Exception)
            {
            }

            return !IsRunning(processId);
        }

        private static bool ConfirmWithMessageBox(string body, string title)
        {
            // No dialog can be shown off Windows, so the answer there is always no.
            if (!OperatingSystem.IsWindows())
            {
                return false;
            }

            const uint MB_YESNO = 0x00000004;
            const uint MB_ICONQUESTION = 0x00000020;
            const uint MB_SETFOREGROUND = 0x00010000;
            const int IDYES = 6;
            // The box has no owner window, so the foreground flag is what brings it in front of
            // other applications.
            return MessageBox(
                IntPtr.Zero,
                body,
                title,
                MB_YESNO | MB_ICONQUESTION | MB_SETFOREGROUND) == IDYES;
        }
    }

    /// <summary>Invocations queued when their caller timed out before the owner became responsive again.</summary>
    public static class PendingInvocations
    {
        public static void Enqueue(IEnumerable<string> args)
        {
            // Arguments are joined by NUL, which cannot occur in command-line arguments, so each
            // invocation fits on one line. An empty or all-blank invocation is not queued.
            var line = string.Join('\0', args);
            if (string.IsNullOrWhiteSpace(line))
            {
                return;
            }
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(InstanceOwnership.QueuePath));
                // Appends, so earlier queued invocations are kept. Failures are ignored, so a
                // request may be lost silently.
                File.AppendAllText(InstanceOwnership.QueuePath, line + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Removes a queued invocation the receiver confirmed handling itself, so it replays only if forgotten.</summary>
        public static void RemoveMatching(IEnumerable<string> args)
        {
            var target = string.Join('\0', args);
            if (string.IsNullOrWhiteSpace(target) || !File.Exists(InstanceOwnership.QueuePath))
            {
                return;
            }
            try
            {
                // Every exact ordinal duplicate of the target is dropped, not only the first one,
                // and blank lines are purged at the same time.
                var kept = File.ReadAllLines(InstanceOwnership.QueuePath)
                    .Where(line => line.Length > 0 && !string.Equals(line, target, StringComparison.Ordinal))
                    .ToList();
                // Deleting an empty queue lets a later existence check skip the read.
                if (kept.Count == 0) File.Delete(InstanceOwnership.QueuePath);
                else File.WriteAllLines(InstanceOwnership.QueuePath, kept);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Removes the queue atomically enough for one-process ownership and returns its argument arrays.</summary>
        public static IReadOnlyList<string[]> Drain()
        {
            List<string> lines;
            try
            {
                if (!File.Exists(InstanceOwnership.QueuePath))
                {
                    return Array.Empty<string[]>();
                }

                // Reading and then deleting is not one atomic step. An append that lands between
                // the two is lost, so this relies on a single owner process draining the queue.
                lines = File.ReadAllLines(InstanceOwnership.QueuePath)
                    .Where(line => line.Length > 0)
                    .ToList();
                File.Delete(InstanceOwnership.QueuePath);
            }
            catch (Exception)
            {
                return Array.Empty<string[]>();
            }

            return lines
                .Select(line => line.Split('\0', StringSplitOptions.RemoveEmptyEntries))
                .Where(parts => parts.Length > 0)
                .ToArray();
        }
    }
}
