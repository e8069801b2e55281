using System.Net.Sockets;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using TxCollector.Common.Errors;
using TxCollector.Desktop;
using TxCollector.Desktop.Abstractions.Dto.Start;
using TxCollector.Desktop.Abstractions.Exceptions.Api;
using TxCollector.Desktop.Abstractions.Exceptions.Http;
using TxCollector.Desktop.Abstractions.Interfaces.Settings;
using TxCollector.Desktop.Abstractions.Models.Default;
using TxCollector.Desktop.Abstractions.Services;
using TxCollectorApi;

namespace Diagnostics.Tests;

internal sealed class Settings : ITxCollectorDesktopSettings, IProxySettings
{
    public string ApiBaseAddress { get; init; }
    public string Address { get; init; }
    public string Login => null;
    public string Password => null;
    public IProxySettings ProxySettings => Address is null ? null : this;
}

/// <summary>
/// The TxCollector API stand-in on a free loopback port, keeping its data in a temp folder.
/// </summary>
public sealed class ApiFixture : IAsyncLifetime
{
    public string DataFolder { get; } = Directory.CreateTempSubdirectory("txcollector-").FullName;
    public string BaseAddress { get; private set; }
    private WebApplication _app;

    public async Task InitializeAsync()
    {
        _app = TxCollectorApiServer.Build(["--urls", "http://127.0.0.1:0", "--DataFolder", DataFolder,
            "--MaxFileSize", "20000", "--ChunkSize", "1000"]);
        await _app.StartAsync();
        BaseAddress = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
    }

    public async Task DisposeAsync()
    {
        await _app.DisposeAsync();
        Directory.Delete(DataFolder, true);
    }

    public ITxCollector Collector(string proxy = null, string baseAddress = null) => SystemDataHost.Services()
        .AddSingleton<ITxCollectorDesktopSettings>(new Settings { ApiBaseAddress = baseAddress ?? BaseAddress, Address = proxy })
        .AddTxCollectorDesktop()
        .BuildServiceProvider()
        .GetRequiredService<ITxCollector>();
}

public class TxCollectorTests : IClassFixture<ApiFixture>
{
    private static readonly CommonInfo Info = new()
    {
        SwId = "sw-1", ProductInfo = new ProductInfo { Name = "BelsaNia", Version = "10.0.1" }
    };

    private readonly ApiFixture _api;

    public TxCollectorTests(ApiFixture api) => _api = api;

    private static SendFileInfo LogArchive(int size)
    {
        var data = new byte[size];
        new Random(size).NextBytes(data);
        return new SendFileInfo { DataStream = new MemoryStream(data), FileName = "BelsaNia.Log.zip", Comment = "main logs", SubDirName = "Old" };
    }

    [Fact]
    public async Task SendServiceDataUploadsUnderTheReturnedDiagNumber()
    {
        var collector = await _api.Collector().Start(Info, CancellationToken.None);
        await collector.SendPcConfiguration(CancellationToken.None);
        await collector.SendSoftwareConfiguration(CancellationToken.None);
        await collector.SendCerts(CancellationToken.None);
        await collector.SendCryptoStorage(CancellationToken.None);
        using var archive = LogArchive(2500);
        archive.DataStream.Position = archive.DataStream.Length;
        await collector.SendFile(archive, CancellationToken.None);

        var dir = Path.Combine(_api.DataFolder, collector.DiagNumber);
        Assert.Matches(@"^\d{9}$", collector.DiagNumber);
        using var start = JsonDocument.Parse(File.ReadAllText(Path.Combine(dir, "start.json")));
        Assert.Equal(File.ReadAllText("/etc/machine-id").Trim(), start.RootElement.GetProperty("pcId").GetString());
        Assert.Equal("BelsaNia", start.RootElement.GetProperty("product").GetProperty("name").GetString());
        using var pc = JsonDocument.Parse(File.ReadAllText(Path.Combine(dir, "pc.json")));
        Assert.True(pc.RootElement.GetProperty("ram").GetProperty("fullMb").GetDouble() > 0);
        Assert.True(File.Exists(Path.Combine(dir, "software.json")));
        Assert.Equal(((MemoryStream)archive.DataStream).ToArray(), File.ReadAllBytes(Path.Combine(dir, "files", "Old", "BelsaNia.Log.zip")));
        Assert.Contains("main logs", File.ReadAllText(Path.Combine(dir, "files", "comments.txt")));
    }

    [Fact]
    public async Task ServerErrorsReachTheApiExceptions()
    {
        var collector = await _api.Collector().Start(Info, CancellationToken.None);

        using var tooLarge = LogArchive(20001);
        var large = await Assert.ThrowsAsync<RequestEntityTooLargeException>(() => collector.SendFile(tooLarge, CancellationToken.None));
        Assert.Equal(413, large.StatusCode);
        Assert.Equal(TxCollectorErrors.RequestEntityToLarge, large.Error);

        using var sameName = LogArchive(10);
        await collector.SendFile(sameName, CancellationToken.None);
        await Assert.ThrowsAsync<FileNameConflictException>(() => collector.SendFile(LogArchive(10), CancellationToken.None));

        await Assert.ThrowsAsync<InvalidBindException>(() => collector.Bind(collector.DiagNumber, "self", CancellationToken.None));

        var noProduct = await Assert.ThrowsAsync<NotNormalParamsException>(() =>
            _api.Collector().Start(new CommonInfo { SwId = "sw-1" }, CancellationToken.None));
        Assert.Contains("product.name", noProduct.ErrorArguments);
    }

    [Fact]
    public async Task ProxyFailureIsProxyExceptionAndDirectFailureIsNot()
    {
        var closedPort = FreePort();
        await Assert.ThrowsAsync<ProxyException>(() =>
            _api.Collector(proxy: $"http://127.0.0.1:{closedPort}").Start(Info, CancellationToken.None));

        var direct = await Assert.ThrowsAnyAsync<Exception>(() =>
            _api.Collector(baseAddress: $"http://127.0.0.1:{closedPort}").Start(Info, CancellationToken.None));
        Assert.IsType<HttpRequestException>(direct);
    }

    private static int FreePort()
    {
        var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
