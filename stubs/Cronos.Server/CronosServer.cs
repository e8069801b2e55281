// Stands in for the update and survey server ("Cronos") that ZenbeTra's SoftwareUpdateService asks:
// on 127.0.0.1 (a free port), GET v1/version/SW/<product>/<channel>/latest answers the latest
// release published for that product and channel ({"version", "file"}); an unknown one gives 404.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace Cronos.Server;

public sealed class CronosServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly Dictionary<string, (string Version, string File)> _releases = new();

    public Uri BaseAddress { get; }

    public CronosServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseAddress = new Uri($"http://127.0.0.1:{port}/");
        _listener.Prefixes.Add(BaseAddress.ToString());
        _listener.Start();
        _ = Task.Run(Serve);
    }

    /// <summary>Publishes a release of a product ("ZENBETRAMAC") on a channel ("prod", "beta").</summary>
    public void Publish(string product, string channel, string version, string file)
    {
        lock (_releases) _releases[$"v1/version/SW/{product}/{channel}/latest"] = (version, file);
    }

    public void Dispose() => _listener.Close();

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }

            (string Version, string File) release;
            bool found;
            lock (_releases) found = _releases.TryGetValue(context.Request.Url!.AbsolutePath.Trim('/'), out release);
            var body = found ? JsonSerializer.Serialize(new { version = release.Version, file = release.File }) : "{}";
            context.Response.StatusCode = found ? 200 : 404;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(body));
            context.Response.Close();
        }
    }
}
