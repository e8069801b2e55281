// Stands in for a label or receipt printer reached on a raw TCP port (9100 style): it listens on
// 127.0.0.1, records every byte it receives, and answers the status queries of the printer
// languages the print server speaks: ZPL ~HS, EPL ^ee, TSC ESC!S, SLCS ^cp, ESC/POS DLE EOT n and
// Star ESC ACK SOH. The printer it plays is idle, loaded and ready.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Stubs.TcpPrinter
{
    public sealed class TcpPrinter : IDisposable
    {
        private static readonly (byte[] Query, byte[] Answer)[] StatusQueries =
        {
            (Encoding.ASCII.GetBytes("~HS"), Encoding.ASCII.GetBytes(
                "\u0002030,0,0,0406,000,0,0,0,000,0,0,0\u0003\r\n\u0002000,0,0,0,0,2,6,0,00000000,1,000\u0003\r\n\u00021234,0\u0003\r\n")),
            (Encoding.ASCII.GetBytes("^ee\r\n"), Encoding.ASCII.GetBytes("00\r\n")),
            (new byte[] { 0x1B, (byte)'!', (byte)'S' }, new byte[] { 0x02, (byte)'@', (byte)'@', (byte)'@', (byte)'@', 0x03, 0x0D, 0x0A }),
            (Encoding.ASCII.GetBytes("^cp\r\n"), new byte[] { 0x00 }),
            (new byte[] { 0x10, 0x04, 0x01 }, new byte[] { 0x16 }),
            (new byte[] { 0x10, 0x04, 0x02 }, new byte[] { 0x12 }),
            (new byte[] { 0x10, 0x04, 0x03 }, new byte[] { 0x12 }),
            (new byte[] { 0x10, 0x04, 0x04 }, new byte[] { 0x12 }),
            (new byte[] { 0x1B, 0x06, 0x01 }, new byte[] { 0x23, 0x86, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }),
        };

        private readonly TcpListener _listener;
        private readonly List<MemoryStream> _connections = new List<MemoryStream>();
        private readonly object _lock = new object();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        public TcpPrinter(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = AcceptAsync();
        }

        public int Port { get; }

        /// <summary>Called with each block of bytes as it arrives.</summary>
        public event Action<byte[]> Received;

        /// <summary>Everything received so far, connection after connection.</summary>
        public byte[] ReceivedBytes
        {
            get { lock (_lock) return _connections.SelectMany(c => c.ToArray()).ToArray(); }
        }

        public string ReceivedText => Encoding.ASCII.GetString(ReceivedBytes);

        /// <summary>Waits until the bytes received so far satisfy the condition.</summary>
        public bool WaitFor(Func<byte[], bool> condition, TimeSpan timeout)
        {
            var until = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < until)
            {
                if (condition(ReceivedBytes))
                    return true;
                Thread.Sleep(50);
            }
            return condition(ReceivedBytes);
        }

        private async Task AcceptAsync()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
                catch (Exception) { return; }
                _ = ServeAsync(client);
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            var received = new MemoryStream();
            lock (_lock) _connections.Add(received);
            using (client)
            {
                NetworkStream stream = client.GetStream();
                var buffer = new byte[8192];
                int scanned = 0;
                while (!_stop.IsCancellationRequested)
                {
                    int count;
                    try { count = await stream.ReadAsync(buffer, 0, buffer.Length, _stop.Token); }
                    catch (Exception) { return; }
                    if (count == 0)
                        return;
                    byte[] block = buffer.Take(count).ToArray();
                    byte[] all;
                    lock (_lock)
                    {
                        received.Write(block, 0, count);
                        all = received.ToArray();
                    }
                    Received?.Invoke(block);
                    // Queries are looked for in the bytes not yet scanned (a query may straddle two blocks).
                    int from = Math.Max(0, scanned - 4);
                    foreach (var (query, answer) in StatusQueries)
                    {
                        for (int at = IndexOf(all, query, from); at >= 0; at = IndexOf(all, query, at + query.Length))
                            await stream.WriteAsync(answer, 0, answer.Length);
                    }
                    scanned = all.Length;
                }
            }
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
        }
    }
}
