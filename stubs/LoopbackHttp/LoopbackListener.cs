// Shared by the ZenbeTra server stand-ins (linked into each of their projects): an HttpListener on
// 127.0.0.1 at a free port that hands each request to the stand-in's handler until it is disposed.
using System.Net;
using System.Net.Sockets;

namespace LoopbackHttp;

internal sealed class LoopbackListener : IDisposable
{
    private readonly HttpListener _listener = new();

    public Uri BaseAddress { get; }

    public LoopbackListener(Func<HttpListenerContext, Task> handle)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseAddress = new Uri($"http://127.0.0.1:{port}/");
        _listener.Prefixes.Add(BaseAddress.ToString());
        _listener.Start();
        _ = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }

                await handle(context);
            }
        });
    }

    public void Dispose() => _listener.Close();
}
