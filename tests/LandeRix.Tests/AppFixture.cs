using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using FenlanorDevice;

namespace LandeRix.Tests;

/// <summary>
/// Two stand-in devices of one group (150 lights on a flat grid, 60 on a cone) and the app itself,
/// started once on loopback ports with its data folder in a temp folder.
/// </summary>
public sealed class AppFixture
{
    public const string GroupId = "group-1";
    public readonly DeviceState Grid = new() { Name = "Grid", Mac = "02:00:00:00:00:01", GroupUid = GroupId, GroupOffset = 0 };
    public readonly DeviceState Cone = new() { Name = "Cone", Mac = "02:00:00:00:00:02", GroupUid = GroupId, GroupOffset = 150 };
    /// <summary>A saved device that is not started with the others.</summary>
    public readonly DeviceState Late = new() { Name = "Late", Mac = "02:00:00:00:00:03" };
    /// <summary>A saved device, started with the others, that a test takes away.</summary>
    public readonly DeviceState Gone = new() { Name = "Gone", Mac = "02:00:00:00:00:04" };
    public readonly Microsoft.AspNetCore.Builder.WebApplication GoneDevice;
    public readonly HttpClient Client;
    public readonly string GridUrl, LateUrl;

    public AppFixture()
    {
        var grid = new JsonArray();
        for (int row = 0; row < 10; row++)
            for (int col = 0; col < 15; col++)
                grid.Add(new JsonObject { ["x"] = -1 + col * 2 / 14.0, ["y"] = row / 9.0, ["z"] = 0.0 });
        // The last light sits right beside the one before it, so the grid is scaled to its limit.
        grid[149]["x"] = (double)grid[148]["x"] + 0.0005;
        Grid.Layout = new JsonObject { ["source"] = "2d", ["coordinates"] = grid };
        var cone = new JsonArray();
        for (int i = 0; i < 60; i++)
            cone.Add(new JsonObject { ["x"] = (1 - i / 59.0) * Math.Cos(i * 0.7), ["y"] = i / 59.0, ["z"] = (1 - i / 59.0) * Math.Sin(i * 0.7) });
        Cone.Layout = new JsonObject { ["source"] = "3d", ["coordinates"] = cone };

        Late.Layout = new JsonObject { ["source"] = "2d", ["coordinates"] = new JsonArray(new JsonObject { ["x"] = 0.0, ["y"] = 0.0, ["z"] = 0.0 }) };
        Gone.Layout = Late.Layout.DeepClone().AsObject();

        int gridPort = FreePort(), conePort = FreePort(), latePort = FreePort(), gonePort = FreePort(), appPort = FreePort();
        GridUrl = $"http://127.0.0.1:{gridPort}";
        LateUrl = $"http://127.0.0.1:{latePort}";
        DeviceStandIn.Build(Grid, GridUrl).StartAsync().Wait();
        DeviceStandIn.Build(Cone, $"http://127.0.0.1:{conePort}").StartAsync().Wait();
        GoneDevice = DeviceStandIn.Build(Gone, $"http://127.0.0.1:{gonePort}");
        GoneDevice.StartAsync().Wait();

        string data = Directory.CreateTempSubdirectory("landerix").FullName;
        File.WriteAllText(Path.Combine(data, "stringsettings.json"),
            $"[{{\"MacAddress\":\"{Grid.Mac}\",\"IPAddress\":\"127.0.0.1:{gridPort}\"}},{{\"MacAddress\":\"{Cone.Mac}\",\"IPAddress\":\"127.0.0.1:{conePort}\"}},{{\"MacAddress\":\"{Late.Mac}\",\"IPAddress\":\"127.0.0.1:{latePort}\"}},{{\"MacAddress\":\"{Gone.Mac}\",\"IPAddress\":\"127.0.0.1:{gonePort}\"}}]");
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "Apps.slnx"))) root = Path.GetDirectoryName(root);
        string[] args = { "--urls", $"http://127.0.0.1:{appPort}", "--applicationName", "LandeRix",
            "--contentRoot", Path.Combine(root, "051_LandeRix"), "--AppSettings:DataFolder", data };
        var entry = typeof(LandeRix.Models.AppSettings).Assembly.EntryPoint;
        new Thread(() => entry.Invoke(null, new object[] { args })) { IsBackground = true }.Start();

        Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{appPort}") };
        for (int i = 0; i < 100; i++)
        {
            try { if (Client.GetAsync("/API/GetRootObjects").Result.IsSuccessStatusCode) return; }
            catch (AggregateException) { }
            Thread.Sleep(100);
        }
        throw new TimeoutException("LandeRix did not start");
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }
