using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Logging;
using QuataVik.Services.Startup;

namespace QuataVik.Infrastructure.Windows;

/// <summary>
/// Enforces one primary process per machine through a named mutex. A later process forwards its
/// arguments to the primary over a named pipe and then exits.
/// </summary>
public static class SingleInstanceWindows
{
    /// <summary>
    /// The "Global\" prefix puts the mutex in the global namespace, so instances in different user
    /// sessions still exclude each other.
    /// </summary>
    private const string MutexName = "Global\\TORTEREX_AGENT_MUTEX";
    private const string PipeName = "TORTEREX_AGENT_PIPE";

    private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());

    private static Mutex? _mutex;
    private static bool _isPrimary;
    private static Func<string[], Task>? _onArgsReceivedAsync;

    public static SingleInstanceOutcome LastOutcome { get; private set; } = SingleInstanceOutcome.DisabledForPlatform;
    private static Action? _onQuitRequested;
    private static Func<bool>? _isDaemonMode;

    /// <summary>
    /// Boolean entry point for call sites that only care whether the process may continue.
    /// Returns <c>true</c> for <see cref="SingleInstanceOutcome.Primary"/> and
    /// <see cref="SingleInstanceOutcome.DisabledForPlatform"/>.
    /// </summary>
    public static bool Initialize(string[] args, IAppLifecycleCoordinator appLifecycleCoordinator, FastLog logger, CancellationToken token)
    {
        // The full outcome is stored because the bool folds Primary and DisabledForPlatform
        // together. Later callers can still tell them apart.
        LastOutcome = InitializeCore(args, appLifecycleCoordinator, logger, token);
        return LastOutcome is SingleInstanceOutcome.Primary or SingleInstanceOutcome.DisabledForPlatform;
    }

    /// <summary>
    /// Blocks the calling thread on the pipe. The connect can wait up to 3000 ms and the probe up
    /// to 1200 ms. ForwardedToPrimary is returned for both an acknowledged send and a send parked
    /// in the durable queue.
    /// </summary>
    public static SingleInstanceOutcome InitializeCore(
        string[] args,
        IAppLifecycleCoordinator appLifecycleCoordinator,
        FastLog logger,
        CancellationToken token,
        Func<bool>? isDaemonMode = null)
    {
        _isDaemonMode = isDaemonMode;
        // Set before the mutex is taken, so the server loop started by StartedAsPrimary can
        // dispatch from its first connection.
        _onArgsReceivedAsync = forwardedArgs => DispatchForwardedArgsOnUiThreadAsync(forwardedArgs, logger, appLifecycleCoordinator, token);

        if (TryBecomePrimary())
        {
            StartedAsPrimary(token, logger);
            return SingleInstanceOutcome.Primary;
        }

        var forwarded = new InstanceChannelClient(PipeName, connectTimeoutMs: 3000)
            .SendAsync("ARGS", string.Join('\0', args), token)
            .GetAwaiter().GetResult();
        if (forwarded.Acknowledged)
        {
            logger.Info("Primary instance acknowledged the forwarded arguments; secondary instance is exiting.");
            return SingleInstanceOutcome.ForwardedToPrimary;
        }

        // The write or ack may have failed while the primary is still alive. Probe before declaring it dead.
        var probe = new InstanceChannelClient(PipeName, connectTimeoutMs: 1200)
            .ProbeAsync(token).GetAwaiter().GetResult();

        if (probe == InstanceChannelClient.ProbeResult.PrimaryAlive)
        {
            // The primary is alive but too busy to answer. Park the arguments in the durable queue
            // so they are not lost.
            logger.Warn("Primary instance is alive but did not acknowledge the arguments; the request stays in the durable queue.");
            PendingInvocations.Enqueue(args);
            return SingleInstanceOutcome.ForwardedToPrimary;
        }

        // Neither an acknowledgement nor a probe answer came back.
        logger.Warn("Primary instance did not answer on the pipe; reporting it as unresponsive.");
        return SingleInstanceOutcome.PrimaryUnresponsive;
    }

    /// <summary>
    /// Registers the handler invoked when a QUIT command arrives on the pipe.
    /// </summary>
    internal static void RegisterQuitHandler(Action onQuitRequested)
    {
        _onQuitRequested = onQuitRequested;
    }

    /// <summary>
    /// Drains activations parked while the UI was unavailable. Safe to call repeatedly.
    /// </summary>
    internal static void DrainPendingInvocations()
    {
        // Each batch is fire-and-forget through the UI-thread dispatcher. If the handler has not
        // been set yet, this only empties the queue.
        foreach (var batch in PendingInvocations.Drain())
        {
            _ = _onArgsReceivedAsync?.Invoke(batch);
        }
    }

    private static bool TryBecomePrimary()
    {
        try
        {
            // The static field keeps the mutex handle open for the process lifetime. _isPrimary is
            // true only when this call created the mutex, and in that case it is also owned.
            _mutex = new Mutex(true, MutexName, out _isPrimary);
            return _isPrimary;
        }
        catch (AbandonedMutexException)
        {
            // The previous primary exited without Dispose() — the OS still handed us ownership.
            Log.Warn("Previous primary instance abandoned the mutex; taking ownership.");
            _isPrimary = true;
            return true;
        }
        catch (Exception ex)
        {
            // A process that cannot create the mutex must still be able to run the app.
            Log.Error(ex, "Mutex acquisition failed; continuing as primary so the app still starts.");
            _isPrimary = true;
            return true;
        }
    }

    private static void StartedAsPrimary(CancellationToken token, FastLog logger)
    {
        // A stale record is only logged. Save below overwrites any existing record either way.
        var existing = InstanceOwnership.TryRead();
        if (existing is not null && existing.ProcessId != Environment.ProcessId && !existing.IsAlive())
        {
            logger.Warn("Stale instance owner record found for pid {Pid}; replacing it.", existing.ProcessId);
        }

        InstanceOwnership.Save(InstanceOwner.ForCurrentProcess(PipeName, _isDaemonMode?.Invoke() ?? false));

        logger.Info("Single instance mutex acquired, running as primary instance.");
        // Not awaited. The loop catches its own errors on each iteration and ends only on
        // cancellation.
        _ = ServerLoop(token);
    }

    public static Task RunServerLoop(CancellationToken token)
    {
        return ServerLoop(token);
    }

    private static async Task ServerLoop(CancellationToken token)
    {
        Log.Info("Named pipe server loop started. Pipe='{Pipe}'", PipeName);
        while (!token.IsCancellationRequested)
        {
            try
            {
                // One client at a time. A fresh server instance is created for each connection and
                // disposed at the end of the iteration, which disconnects the client.
                await using var pipeServer = new NamedPipeServerStream(
                    PipeName,
                    PipeDirection.InOut,
                    maxNumberOfServerInstances: 1,
                    PipeTransmissionMode.Byte,
                    PipeOptions.Asynchronous);

                await pipeServer.WaitForConnectionAsync(token).ConfigureAwait(false);

                // ── parse the command envelope ────────────────────────────────
                using var reader = new StreamReader(pipeServer, Encoding.UTF8);
                var raw = await reader.ReadLineAsync(token).ConfigureAwait(false);
                // A blank request gets no reply. The client sees the pipe close.
                if (string.IsNullOrWhiteSpace(raw)) continue;

                // The envelope is "COMMAND payload", split at the first space. For example, "ARGS
                // a\0b" gives command "ARGS" and payload "a\0b". A line without a space is a bare
                // command with an empty payload. Matching is case-sensitive.
                var spaceIdx = raw.IndexOf(' ');
                var command = spaceIdx >= 0 ? raw[..spaceIdx] : raw;
                var payload = spaceIdx >= 0 ? raw[(spaceIdx + 1)..] : string.Empty;

                // Written without a BOM, so the client's first line compares exactly against
                // "PONG", "ACK" and the other replies.
                using var writer = new StreamWriter(pipeServer, new UTF8Encoding(false)) { AutoFlush = true };

                switch (command)
                {
                    case "PING":
                        // Reads no shared state, so it answers even while the UI thread is busy.
                        await writer.WriteLineAsync("PONG").ConfigureAwait(false);
                        break;

                    case "QUIT":
                        // A daemon refuses the quit; every other mode accepts it.
                        var isDaemon = _isDaemonMode?.Invoke() ?? false;
                        // The reply goes out before the quit handler runs, so the client gets its
                        // answer before shutdown begins.
                        await writer.WriteLineAsync(isDaemon ? "ALIVE" : "BYE").ConfigureAwait(false);
                        if (isDaemon)
                        {
                            Log.Info("Quit refused: running as daemon.");
                            break;
                        }

                        _onQuitRequested?.Invoke();
                        break;

                    case "ARGS":
                        var argList = payload.Split('\0', StringSplitOptions.RemoveEmptyEntries);
                        // Queued before acknowledging, then drained with any invocation parked earlier,
                        // so the start-up drain does not dispatch them a second time.
                        PendingInvocations.Enqueue(argList);
                        await writer.WriteLineAsync("ACK").ConfigureAwait(false);
                        // The dispatch handler posts to the UI thread and returns at once, so this
                        // loop is not held up by the activation itself.
                        foreach (var batch in PendingInvocations.Drain())
                        {
                            await DispatchArgsAsync(batch).ConfigureAwait(false);
                        }
                        break;

                    default:
                        // Unknown commands get an explicit reply, so the client does not wait
                        // until its timeout.
                        await writer.WriteLineAsync("ERR").ConfigureAwait(false);
                        break;
                }
            }
            catch (OperationCanceledException)
            {
                Log.Debug("Named pipe server loop canceled.");
                break;
            }
            catch (Exception ex)
            {
                // Any other failure is logged, and the loop goes on to create a new server
                // instance.
                Log.Error(ex, "Named pipe server loop error.");
            }
        }
        Log.Info("Named pipe server loop stopped.");
    }

    /// <summary>
    /// The ACK to the secondary instance is sent BEFORE this call, so a slow / crashing handler
    /// must not be able to strand the secondary spinning on the response read. Wrap in try/catch
    /// and let the app handler decide how to recover.
    /// </summary>
    private static async Task DispatchArgsAsync(string[] args)
    {
        try
        {
            // Read into a local once, so the null check and the call see the same delegate.
            var handler = _onArgsReceivedAsync;
            if (handler is not null)
            {
                await handler(args).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Argument handler threw an exception.");
        }
    }

/// <summary>
/// Only the first argument accepted by StartupHelpers.IsTorterexUri is activated. The rest are
/// ignored, and without such an argument nothing happens.
/// </summary>
internal static async Task HandleForwardedArgsAsync(
        string[] forwardedArgs,
        FastLog logger,
        IAppLifecycleCoordinator appLifecycleCoordinator,
        CancellationToken token)
    {
        logger.Info("Received {Count} forwarded args from secondary instance.", forwardedArgs.Length);

        var uri = forwardedArgs.FirstOrDefault(StartupHelpers.IsTorterexUri);
        if (uri is null)
        {
            return;
        }

        // Only up to 10 characters are logged. Math.Min keeps shorter URIs in range, so a
        // 6-character URI is logged whole.
        logger.Info("Found torterex URI in forwarded args: {Uri}", uri[..Math.Min(uri.Length, 10)]);
        await appLifecycleCoordinator.RunProtocolActivationAsync(uri, ActivationSource.ForwardedArgs, markLegacy: false, isMacOs: false, token).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns a completed task as soon as the work is posted. The task does not reflect whether
    /// the activation succeeded.
    /// </summary>
    private static Task DispatchForwardedArgsOnUiThreadAsync(
        string[] forwardedArgs,
        FastLog logger,
        IAppLifecycleCoordinator appLifecycleCoordinator,
        CancellationToken token)
    {
        try
        {
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                _ = CompleteForwardedArgsOnUiThreadAsync(forwardedArgs, logger, appLifecycleCoordinator, token);
            });
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Forwarded URI dispatch failed on the UI thread.");
        }

        return Task.CompletedTask;
    }

    private static async Task CompleteForwardedArgsOnUiThreadAsync(
        string[] forwardedArgs,
        FastLog logger,
        IAppLifecycleCoordinator appLifecycleCoordinator,
        CancellationToken token)
    {
        try
        {
            // Returning here leaves the batch in the durable queue, so it can still be drained or
            // replayed later.
            if (Avalonia.Application.Current?.ApplicationLifetime is not Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime lifetime)
            {
                logger.Warn("Skipping forwarded URI activation because the desktop lifetime is unavailable.");
                return;
            }

            // Keeps the app alive if windows close during activation. Avalonia then shuts down
            // only on an explicit Shutdown call.
            lifetime.ShutdownMode = Avalonia.Controls.ShutdownMode.OnExplicitShutdown;

            // If activation throws, RemoveMatching is skipped and the batch stays queued.
            await HandleForwardedArgsAsync(forwardedArgs, logger, appLifecycleCoordinator, token).ConfigureAwait(false);
            // Handled: it is not replayed from the durable queue at the next start.
            PendingInvocations.RemoveMatching(forwardedArgs);
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Forwarded URI dispatch failed on the UI thread.");
        }
    }
}
