// Stands in for the agent's statistics server: POST /stat takes one XML report (400 if it is not
// XML), GET /stat lists the reports received so far.
using System.Collections.Concurrent;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.StatisticsServer;

public sealed class StatisticsServerHost : IAsyncDisposable
{
    private readonly WebApplication _app;

    private StatisticsServerHost(WebApplication app, int port)
    {
        _app = app;
        Port = port;
    }

    public int Port { get; }
    public string Address => $"http://127.0.0.1:{Port}/stat";
    public ConcurrentQueue<XElement> Reports { get; } = new();

    public static async Task<StatisticsServerHost> StartAsync(int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        var host = new StatisticsServerHost(app, port);
        app.MapPost("/stat", async (HttpRequest req) =>
        {
            try
            {
                host.Reports.Enqueue(await XElement.LoadAsync(req.Body, LoadOptions.None, CancellationToken.None));
                return Results.Ok();
            }
            catch (XmlException e)
            {
                return Results.BadRequest(e.Message);
            }
        });
        app.MapGet("/stat", () => Results.Text(new XElement("reports", host.Reports).ToString(), "application/xml"));
        await app.StartAsync();
        return host;
    }

    /// <summary>Ends when the process is asked to stop (Ctrl+C, SIGTERM).</summary>
    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }
}
