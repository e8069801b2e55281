// Stands in for the update and survey server ("Cronos") that ZenbeTra's SoftwareUpdateService asks:
// on 127.0.0.1 (a free port), GET v1/version/SW/<product>/<channel>/latest answers the latest
// release published for that product and channel ({"version", "file"}); an unknown one gives 404.
using System.Net;
using System.Text;
using System.Text.Json;
using LoopbackHttp;

namespace Cronos.Server;

public sealed class CronosServer : IDisposable
{
    private readonly LoopbackListener _listener;
    private readonly Dictionary<string, (string Version, string File)> _releases = new();

    public Uri BaseAddress => _listener.BaseAddress;

    public CronosServer()
    {
        _listener = new LoopbackListener(Serve);
    }

    /// <summary>Publishes a release of a product ("ZENBETRAMAC") on a channel ("prod", "beta").</summary>
    public void Publish(string product, string channel, string version, string file)
    {
        lock (_releases) _releases[$"v1/version/SW/{product}/{channel}/latest"] = (version, file);
    }

    public void Dispose() => _listener.Dispose();

    private async Task Serve(HttpListenerContext context)
    {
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
