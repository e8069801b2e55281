// Stands in for the agent's update server: under /update/ it answers status (503 while closed),
// the version it serves, and the package: a zip made on each request from a folder of files.
using System.IO.Compression;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.UpdateServer;

public sealed class UpdateServerHost : IAsyncDisposable
{
    private readonly WebApplication _app;

    private UpdateServerHost(WebApplication app, int port, string version, string packageDir)
    {
        _app = app;
        Port = port;
        Version = version;
        PackageDir = packageDir;
    }

    public int Port { get; }
    public string Address => $"http://127.0.0.1:{Port}/update/";
    public string Version { get; set; }
    public string PackageDir { get; set; }
    public bool Open { get; set; } = true;

    public static async Task<UpdateServerHost> StartAsync(int port, string version, string packageDir)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        var host = new UpdateServerHost(app, port, version, packageDir);
        app.MapGet("/update/status", () => host.Open ? Results.Ok() : Results.StatusCode(StatusCodes.Status503ServiceUnavailable));
        app.MapGet("/update/version", () => Results.Text(host.Version));
        app.MapGet("/update/package", () =>
        {
            var zip = new MemoryStream();
            ZipFile.CreateFromDirectory(host.PackageDir, zip);
            zip.Position = 0;
            return Results.File(zip, "application/zip", $"{host.Version}.zip");
        });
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
