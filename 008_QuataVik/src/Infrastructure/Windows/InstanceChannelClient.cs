/*
 * Sends one line over a local named pipe and reads one line back, sorting the outcome into probe
 * states. SendAsync writes the command, followed by a space and the payload when there is one,
 * then waits for a reply and turns failures into Unreachable or Busy. ProbeAsync adds a PING/PONG
 * check on top of SendAsync. Cancelling the caller's token is the only failure that escapes as an
 * exception.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace QuataVik.Infrastructure.Windows
{
    /// <summary>Connects to another Propojka instance and reports whether it accepted one newline-delimited command.</summary>
    public sealed class InstanceChannelClient
    {
        private readonly string _pipeName;
        /// <summary>
        /// Bounds both the connect wait and the reply wait, so one exchange can take up to twice
        /// this value, for example 6000 ms with the 3000 ms default.
        /// </summary>
        private readonly int _timeoutMs;

        public InstanceChannelClient(string pipeName, int connectTimeoutMs = 3000)
        {
            _pipeName = pipeName;
            _timeoutMs = connectTimeoutMs;
        }

        /// <summary>What a probe found of the instance that owns the pipe.</summary>
        public static class ProbeResult
        {
            /// <summary>The owner answered the ping.</summary>
            public const InstanceProbe PrimaryAlive = InstanceProbe.Reached;
        }

        /// <summary>Distinguishes a process that is not reachable on our pipe name, replies, or is wedged.</summary>
        public async Task<InstanceExchange> SendAsync(string command, string payload, CancellationToken token)
        {
            try
            {
                NamedPipeClientStream client = null;
                try
                {
                    client = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                    try
                    {
                        // If the connect fails or times out and the caller did not cancel, nothing
                        // is listening on the pipe, so the result is Unreachable rather than Busy.
                        await client.ConnectAsync(_timeoutMs, token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException) when (token.IsCancellationRequested)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        return new InstanceExchange(null, InstanceProbe.Unreachable);
                    }
                    // UTF8Encoding(false) writes no byte-order mark, so the command's own text is
                    // the first thing sent. AutoFlush pushes the line out without disposing the
                    // writer, since disposing it would close the pipe before the reply could be
                    // read.
                    await new StreamWriter(client, new UTF8Encoding(false)) { AutoFlush = true }
                        .WriteLineAsync(payload is null ? command : command + " " + payload).ConfigureAwait(false);
                    using var wait = CancellationTokenSource.CreateLinkedTokenSource(token);
                    // If no reply comes in time, only the linked source is cancelled. The
                    // resulting OperationCanceledException then fails the outer filter and falls
                    // through to the final catch, which reports Busy.
                    wait.CancelAfter(_timeoutMs);
                    using var reader = new StreamReader(client, Encoding.UTF8);
                    var reply = await reader.ReadLineAsync(wait.Token).ConfigureAwait(false);
                    // An empty or whitespace reply, or end of stream (null), counts as
                    // Unreachable.
                    return string.IsNullOrWhiteSpace(reply)
                        ? new InstanceExchange(null, InstanceProbe.Unreachable)
                        : new InstanceExchange(reply.Trim(), InstanceProbe.Reached);
                }
                finally
                {
                    if (client != null) await client.DisposeAsync().ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                throw;
            }
            catch (Exception)
            {
                return new InstanceExchange(null, InstanceProbe.Busy);
            }
        }

        public async Task<InstanceProbe> ProbeAsync(CancellationToken token)
        {
            var exchange = await SendAsync("PING", null, token).ConfigureAwait(false);
            if (exchange.Probe == InstanceProbe.Unreachable) return InstanceProbe.Unreachable;
            // Any reply other than an exact, case-sensitive PONG reports Busy. This includes a
            // Busy exchange, whose Reply is null.
            return string.Equals(exchange.Reply, "PONG", StringComparison.Ordinal)
                ? InstanceProbe.Reached
                : InstanceProbe.Busy;
        }
    }
}
