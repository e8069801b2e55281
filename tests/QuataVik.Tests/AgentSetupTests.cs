using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.DTO.Propojka;
using QuataVik.Services;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Startup;

namespace QuataVik.Tests;

/// <summary>The daemon's AgentSetup command: the device set up against the back end, then a daemon restart.</summary>
public sealed class AgentSetupTests
{
    [Fact]
    public async Task AgentSetup_completes_its_request_and_asks_for_a_daemon_restart()
    {
        using var backEnd = LoopbackServer.StartBackEnd();
        using var http = new HttpClient { BaseAddress = new Uri(backEnd.Url) };
        var requestId = Guid.NewGuid();
        (await http.PostAsync("/standin/requests", new StringContent(
            JsonSerializer.Serialize(new { IdPropojkaRequest = requestId, CommandData = new { } }), Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();

        var services = new ServiceCollection().AddTorterexServices().BuildServiceProvider();
        var user = Guid.NewGuid();
        services.GetRequiredService<ISessionStateService>().Login(user, backEnd.Url + "/", Bearer(user, backEnd.Url + "/"), "refresh", SessionSlot.Ephemeral, false);
        var processor = services.GetRequiredService<DaemonCommandProcessor>();

        var result = await processor.ProcessAsync(new DaemonCommandEnvelopeDto
        {
            SchemaVersion = "v1",
            MessageId = Guid.NewGuid().ToString("D"),
            CorrelationId = requestId.ToString("D"),
            CommandType = "AgentSetup",
            TimestampUtc = DateTime.UtcNow,
        }, CancellationToken.None);

        Assert.True(result.Success, result.Message);
        var request = JsonNode.Parse(await http.GetStringAsync($"/standin/requests/{requestId}"))!;
        Assert.Equal("CompleteAgentSetup", (string?)request["CompletedAt"]);
        Assert.True((bool)request["Completion"]!["Success"]!);
        Assert.True(services.GetRequiredService<IAppSettings>().GetLocal().RunAsDaemon);
        Assert.True(services.GetRequiredService<IAgentSetupRestartSignal>().TryConsumeRestartRequest());

        // A command whose correlation id names no request is refused before any call.
        var refused = await processor.ProcessAsync(new DaemonCommandEnvelopeDto { MessageId = "m", CorrelationId = "not a guid", CommandType = "AgentSetup" }, CancellationToken.None);
        Assert.False(refused.Success);
    }

    private static string Bearer(Guid user, string audience)
    {
        static string B64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        return B64("{\"alg\":\"none\"}") + "." + B64(JsonSerializer.Serialize(new Dictionary<string, object>
        {
            ["UserId"] = user.ToString(),
            ["aud"] = audience,
            ["exp"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds(),
        })) + ".sig";
    }
}
