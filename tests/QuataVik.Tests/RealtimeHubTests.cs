using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Startup;
using Stubs.PropojkaHub;

namespace QuataVik.Tests;

/// <summary>The daemon's SignalR channel: registration with the back end's hub, commands answered over it.</summary>
public sealed class RealtimeHubTests
{
    [Fact]
    public async Task The_daemon_registers_with_the_hub_and_answers_its_commands()
    {
        await using var hub = DaemonHubStandIn.Build("http://127.0.0.1:0");
        await hub.StartAsync();
        using var http = new HttpClient { BaseAddress = new Uri(hub.Urls.First()) };
        var folder = Directory.CreateTempSubdirectory("quatavik-realtime-").FullName;
        File.WriteAllText(Path.Combine(folder, "8501011234_novak.txt"), "scan");

        var services = new ServiceCollection().AddTorterexServices().BuildServiceProvider();
        var config = services.GetRequiredService<IAppConfig>();
        var tenant = Guid.NewGuid();
        config.Set("Realtime:HubUrl", http.BaseAddress + "hub");
        config.Set("ApiCore:TenantId", tenant);
        config.Set("ExternalDataProfiles:0:Path", folder);
        config.Set("ExternalDataProfiles:0:SyncRole", "SOURCE");
        services.GetRequiredService<ISessionStateService>().Login(Guid.NewGuid(), http.BaseAddress!.ToString(), "bearer", "refresh", SessionSlot.Ephemeral, false);
        var realtime = services.GetRequiredService<IDaemonRealtimeClient>();
        await realtime.StartAsync(CancellationToken.None);
        Assert.Equal("Ok", config.Get<string>("Health:RealtimeHub"));

        // An envelope without a correlation id is dropped unanswered; the next one is answered.
        var dropped = await SendAsync(http, tenant, null);
        var answered = await SendAsync(http, tenant, Guid.NewGuid().ToString());
        JsonNode? record = null;
        for (var attempt = 0; attempt < 60 && record?["result"] is null; attempt++)
        {
            await Task.Delay(250);
            record = await http.GetFromJsonAsync<JsonNode>($"/standin/commands/{answered}");
        }

        Assert.Equal("Accepted", (string?)record!["ack"]!["Status"]);
        Assert.True((bool)record["result"]!["Success"]!);
        Assert.Equal(1, (int)record["result"]!["Payload"]!["filesScanned"]!);
        var unanswered = await http.GetFromJsonAsync<JsonNode>($"/standin/commands/{dropped}");
        Assert.Null(unanswered!["ack"]);
        await realtime.StopAsync(CancellationToken.None);
    }

    private static async Task<string> SendAsync(HttpClient http, Guid tenant, string? correlationId)
    {
        var messageId = Guid.NewGuid().ToString();
        (await http.PostAsJsonAsync("/standin/commands", new
        {
            SchemaVersion = "v1",
            MessageId = messageId,
            CorrelationId = correlationId,
            TenantId = tenant,
            CommandType = "GetPairingPreview",
            TimestampUtc = DateTime.UtcNow,
        })).EnsureSuccessStatusCode();
        return messageId;
    }
}
