// Stands in for the local master (terminal) agent: the HTTP API that MasterAgentIntegration (015)
// calls. It keeps the registered sessions in memory and hands each one its own free loopback ports.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.MasterAgent;

public sealed class MasterAgentServer : IAsyncDisposable
{
    private readonly WebApplication _app;

    public sealed class Session
    {
        public int SessionId { get; init; }
        public int ProtocolVersion { get; set; }
        public int HttpPort { get; set; }
        public int HttpsPort { get; set; }
        public int WebSocketPort { get; set; }
        public bool Initialized { get; set; }
        public DateTime? LastPing { get; set; }
    }

    private MasterAgentServer(WebApplication app, int port)
    {
        _app = app;
        Port = port;
    }

    public int Port { get; }
    public string Version { get; set; } = "3.0.0.1";
    /// <summary>Agents below this protocol version are told to update (409).</summary>
    public int MinProtocolVersion { get; set; } = 1;
    /// <summary>Registrations beyond this many sessions get 404 (no endpoint left).</summary>
    public int MaxSessions { get; set; } = 16;
    public string InstallPath { get; set; } = AppContext.BaseDirectory;
    public ConcurrentDictionary<int, Session> Sessions { get; } = new();
    public ConcurrentQueue<string> Requests { get; } = new();

    /// <summary>
    /// Serves HTTP on the port and, when httpsPort is given, HTTPS there too (a self-signed localhost
    /// certificate): the agent's default master address when it has not registered.
    /// </summary>
    public static async Task<MasterAgentServer> StartAsync(int port, int httpsPort = 0)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrel(o =>
        {
            o.Listen(IPAddress.Loopback, port);
            if (httpsPort > 0) o.Listen(IPAddress.Loopback, httpsPort, l => l.UseHttps(LocalhostCertificate()));
        });
        var app = builder.Build();
        var server = new MasterAgentServer(app, port);
        server.Map(app);
        await app.StartAsync();
        return server;
    }

    private void Map(WebApplication app)
    {
        app.Use(async (ctx, next) =>
        {
            Requests.Enqueue($"{ctx.Request.Method} {ctx.Request.Path}");
            await next();
        });
        app.MapGet("/ping", () => Results.Text("pong"));
        app.MapPut("/register", async (HttpRequest req) =>
        {
            var body = await ReadJson(req);
            int sid = body.GetProperty("SessionId").GetInt32();
            int protocol = body.GetProperty("ProtocolVersion").GetInt32();
            if (protocol < MinProtocolVersion)
                return Results.StatusCode(StatusCodes.Status409Conflict);
            if (!Sessions.ContainsKey(sid) && Sessions.Count >= MaxSessions)
                return Results.NotFound("no free endpoint");
            var session = Sessions.GetOrAdd(sid, id => new Session
            {
                SessionId = id, HttpPort = FreePort(), HttpsPort = FreePort(), WebSocketPort = FreePort()
            });
            session.ProtocolVersion = protocol;
            return Results.Json(new { masterVersion = Version, httpPort = session.HttpPort, httpsPort = session.HttpsPort, webSocketPort = session.WebSocketPort });
        });
        app.MapPost("/initialized/{sid:int}", (int sid) =>
        {
            if (!Sessions.TryGetValue(sid, out var session)) return Results.NotFound();
            session.Initialized = true;
            return Results.Ok();
        });
        app.MapPut("/ping", async (HttpRequest req) =>
        {
            var body = await ReadJson(req);
            int sid = body.GetProperty("SessionId").GetInt32();
            if (body.GetProperty("ProtocolVersion").GetInt32() < MinProtocolVersion)
                return Results.StatusCode(StatusCodes.Status409Conflict);
            var session = Sessions.GetOrAdd(sid, id => new Session { SessionId = id });
            session.HttpPort = body.GetProperty("HttpPort").GetInt32();
            session.HttpsPort = body.GetProperty("HttpsPort").GetInt32();
            session.WebSocketPort = body.GetProperty("WebSocketPort").GetInt32();
            session.LastPing = DateTime.Now;
            return Results.Text(Version);
        });
        app.MapDelete("/{sid:int}", (int sid) => Sessions.TryRemove(sid, out _) ? Results.Ok() : Results.NotFound());
        app.MapGet("/admin/installPath", () => Results.Json(new { installPath = InstallPath }));
        app.MapGet("/admin/endpoints", () => Results.Content(Table("Endpoints",
            Sessions.Values.Select(s => $"<tr><td>{s.SessionId}</td><td>{s.HttpPort}</td><td>{s.HttpsPort}</td><td>{s.WebSocketPort}</td></tr>")), "text/html"));
        app.MapGet("/admin/connections", () => Results.Content(Table("Connections",
            Sessions.Values.Select(s => $"<tr><td>{s.SessionId}</td><td>{s.Initialized}</td><td>{s.LastPing:O}</td></tr>")), "text/html"));
    }

    private static async Task<JsonElement> ReadJson(HttpRequest req)
    {
        using var doc = await JsonDocument.ParseAsync(req.Body);
        return doc.RootElement.Clone();
    }

    private static string Table(string title, IEnumerable<string> rows) =>
        new StringBuilder($"<html><body><h1>{title}</h1><table>").AppendJoin("", rows).Append("</table></body></html>").ToString();

    private static X509Certificate2 LocalhostCertificate()
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("localhost");
        request.CertificateExtensions.Add(san.Build());
        using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Ends when the process is asked to stop (Ctrl+C, SIGTERM).</summary>
    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }
}
