using System.Diagnostics;
using System.IO.Pipes;
using QuataVik.Infrastructure.Runtime;
using QuataVik.Services.Logging;

namespace QuataVik.Infrastructure.Windows;

/// <summary>
/// Dedicated per-restart pipe used to hand off a restart between the old agent and a temporary
/// <c>--orchestration-worker</c> process.
///
/// Protocol:
///   1. Old agent creates a fresh per-restart pipe name and starts a release server on it.
///   2. The worker connects to the pipe and waits for the release token.
///   3. After receiving the token, the worker waits (bounded) for its parent process to exit.
///
/// Bounded waits everywhere as defense-in-depth against a worker that somehow stalls.
/// </summary>
public static class WindowsRestartOrchestration
{
    /// <summary>
    /// One bound serves the server's connection wait, the worker's connect and the parent-exit
    /// wait. The worker can therefore block for about 30 s in total.
    /// </summary>
    private const int HandshakeTimeoutMs = 15000;
    private const string ReleaseToken = "release";

    /// <summary>
    /// Builds a unique per-restart pipe name.
    /// </summary>
    public static string CreatePipeName()
    {
        // The "N" format gives 32 hex digits with no hyphens. Each restart gets its own name, so a
        // server left from an earlier restart cannot answer.
        return $"TORTEREX_RESTART_{Guid.NewGuid():N}";
    }

    /// <summary>
    /// Starts the server side of the handshake. Returns immediately; the connection wait runs on a background
    /// task. The agent must NOT depend on the wait completing — if the worker never connects, the wait times
    /// out and the pipe server is released.
    /// </summary>
    public static void StartReleaseServer(string pipeName, FastLog logger)
    {
        // With no name no server starts. The worker then logs a skip or a connect timeout.
        if (string.IsNullOrWhiteSpace(pipeName))
        {
            return;
        }

        Task.Run(async () =>
        {
            // The token bounds only the connection wait. The write afterwards is not cancelled by
            // it.
            using var cts = new CancellationTokenSource(HandshakeTimeoutMs);
            try
            {
                // One-way pipe. The worker opens the client end with PipeDirection.In.
                var server = new NamedPipeServerStream(
                    pipeName,
                    PipeDirection.Out,
                    maxNumberOfServerInstances: 1,
                    PipeTransmissionMode.Byte,
                    PipeOptions.Asynchronous);

                // Disposing the writer and then the server closes the pipe after the token. The
                // worker's ReadLine then returns that line.
                await using (server.ConfigureAwait(false))
                {
                    await server.WaitForConnectionAsync(cts.Token).ConfigureAwait(false);

                    var writer = new StreamWriter(server) { AutoFlush = true };
                    await using (writer.ConfigureAwait(false))
                    {
                        await writer.WriteLineAsync(ReleaseToken).ConfigureAwait(false);
                        logger.Info("event=lifecycle.restart.orchestration.release-sent pipe={Pipe}", pipeName);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                logger.Warn("event=lifecycle.restart.orchestration.timeout pipe={Pipe}", pipeName);
            }
            catch (Exception ex)
            {
                logger.Warn(ex, "event=lifecycle.restart.orchestration.error pipe={Pipe}", pipeName);
            }
        });
    }

    /// <summary>
    /// CLI helper entry for <c>--orchestration-command=await-restart</c> with a pipe name and parent PID.
    /// Blocks briefly on the pipe handshake, then waits for the parent process to exit before returning.
    /// </summary>
    public static void AwaitRestartOrchestrationIfRequested(string[] args, FastLog logger)
    {
        // Any other command value returns at once, so normal startup continues.
        if (!string.Equals(
                CliArgumentReader.GetStringArgument(args, "--orchestration-command"),
                "await-restart",
                StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        var pipeName = CliArgumentReader.GetStringArgument(args, "--orchestration-pipe");
        var parentPidText = CliArgumentReader.GetStringArgument(args, "--orchestration-parent-pid");

        // The handshake comes before the parent wait. A failed handshake still waits for the
        // parent.
        AwaitReleaseToken(pipeName, logger);
        WaitForParentExit(parentPidText, logger);
    }

    private static void AwaitReleaseToken(string? pipeName, FastLog logger)
    {
        if (string.IsNullOrWhiteSpace(pipeName))
        {
            logger.Warn("event=lifecycle.restart.orchestration.skip reason=missing-pipe");
            return;
        }

        try
        {
            using var client = new NamedPipeClientStream(
                ".",
                pipeName,
                PipeDirection.In);

            // Throws TimeoutException if no server shows up within the bound.
            client.Connect(HandshakeTimeoutMs);

            using var reader = new StreamReader(client);
            // Null when the server closes without writing. That case takes the unexpected-token
            // path.
            var token = reader.ReadLine();
            if (!string.Equals(token, ReleaseToken, StringComparison.Ordinal))
            {
                logger.Warn("event=lifecycle.restart.orchestration.unexpected-token pipe={Pipe}", pipeName);
                return;
            }

            logger.Info("event=lifecycle.restart.orchestration.release-received pipe={Pipe}", pipeName);
        }
        catch (TimeoutException)
        {
            logger.Warn("event=lifecycle.restart.orchestration.connect-timeout pipe={Pipe}", pipeName);
        }
        catch (Exception ex)
        {
            logger.Warn(ex, "event=lifecycle.restart.orchestration.connect-error pipe={Pipe}", pipeName);
        }
    }

    private static void WaitForParentExit(string? parentPidText, FastLog logger)
    {
        // Missing, unparsable, zero or negative values skip the wait.
        if (!int.TryParse(parentPidText, out var parentPid) || parentPid <= 0)
        {
            logger.Warn("event=lifecycle.restart.orchestration.skip reason=invalid-parent-pid raw={ParentPid}", parentPidText ?? string.Empty);
            return;
        }

        // Waiting on its own process would always run into the timeout.
        if (parentPid == Environment.ProcessId)
        {
            return;
        }

        try
        {
            // Throws ArgumentException when no process with that id is running. That case is
            // treated as the parent having already exited.
            using var parentProcess = Process.GetProcessById(parentPid);
            if (parentProcess.HasExited)
            {
                return;
            }

            // After the timeout this returns anyway, so the restart goes ahead even if the parent
            // is still running.
            if (!parentProcess.WaitForExit(HandshakeTimeoutMs))
            {
                logger.Warn(
                    "event=lifecycle.restart.orchestration.parent-wait-timeout parentPid={ParentPid}",
                    parentPid);
                return;
            }

            logger.Info("event=lifecycle.restart.orchestration.parent-exited parentPid={ParentPid}", parentPid);
        }
        catch (ArgumentException)
        {
            return;
        }
        catch (Exception ex)
        {
            logger.Warn(ex, "event=lifecycle.restart.orchestration.parent-wait-error parentPid={ParentPid}", parentPid);
        }
    }
}
