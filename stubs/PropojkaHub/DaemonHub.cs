// Stands in for the vendor back end's SignalR hub (ApiCore "/hub"), which can't be had: daemons
// register for their tenant, commands posted to the stand-in go to the tenant's daemons, and their
// acknowledgements and results are kept for reading back. Binds 127.0.0.1 only.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;

namespace Stubs.PropojkaHub;

/// <summary>What the hub saw of one command: the daemon's acknowledgement and its result.</summary>
public sealed class CommandRecord
{
    public JsonElement? Ack { get; set; }
    public JsonElement? Result { get; set; }
}

public sealed class DaemonHub(HubState state) : Hub
{
    /// <summary>A daemon's connection needs the user's bearer token (query string or header).</summary>
    public override Task OnConnectedAsync()
    {
        var http = Context.GetHttpContext();
        var token = http?.Request.Query["access_token"].ToString();
        if (string.IsNullOrEmpty(token))
        {
            token = http?.Request.Headers.Authorization.ToString().Replace("Bearer ", string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        if (string.IsNullOrWhiteSpace(token))
        {
            Context.Abort();
        }

        return base.OnConnectedAsync();
    }

    public async Task RegisterDaemon(JsonElement registration)
    {
        var tenant = registration.GetProperty("TenantId").GetGuid();
        var group = "tenant:" + tenant;
        await Groups.AddToGroupAsync(Context.ConnectionId, group);
        state.Registrations[Context.ConnectionId] = registration;
        await Clients.Caller.SendAsync("daemonRegistered", new
        {
            User = Context.ConnectionId,
            TenantId = tenant,
            DeviceId = registration.TryGetProperty("DeviceId", out var device) && device.ValueKind == JsonValueKind.String ? device.GetGuid() : (Guid?)null,
            Group = group,
        });
    }

    public void DaemonCommandAck(JsonElement ack) => state.Record(ack).Ack = ack;

    public void DaemonCommandResult(JsonElement result) => state.Record(result).Result = result;
}

public sealed class HubState
{
    public ConcurrentDictionary<string, JsonElement> Registrations { get; } = new();
    public ConcurrentDictionary<string, CommandRecord> Commands { get; } = new(StringComparer.OrdinalIgnoreCase);

    internal CommandRecord Record(JsonElement message)
        => Commands.GetOrAdd(message.GetProperty("MessageId").GetString() ?? string.Empty, _ => new CommandRecord());
}

public static class DaemonHubStandIn
{
    /// <summary>
    /// The hub at /hub, with POST /standin/commands (a command envelope, sent to its tenant's
    /// daemons), GET /standin/commands/{messageId} (the ack and result) and GET /standin/daemons.
    /// </summary>
    public static WebApplication Build(string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        builder.Services.AddSignalR();
        builder.Services.AddSingleton<HubState>();
        var app = builder.Build();
        app.UseWebSockets();
        app.MapHub<DaemonHub>("/hub");
        app.MapPost("/standin/commands", async (HttpRequest request, HubState state, IHubContext<DaemonHub> hub) =>
        {
            var envelope = (await JsonNode.ParseAsync(request.Body, new JsonNodeOptions { PropertyNameCaseInsensitive = true }))!.AsObject();
            var messageId = (string?)envelope["MessageId"] ?? string.Empty;
            state.Commands[messageId] = new CommandRecord();
            await hub.Clients.Group("tenant:" + (string?)envelope["TenantId"]).SendAsync("daemonExecuteCommand", envelope);
            return Results.Ok(new { messageId, daemons = state.Registrations.Count });
        });
        app.MapGet("/standin/commands/{messageId}", (string messageId, HubState state)
            => state.Commands.TryGetValue(messageId, out var record) ? Results.Ok(record) : Results.NotFound());
        app.MapGet("/standin/daemons", (HubState state) => Results.Ok(state.Registrations.Values));
        return app;
    }
}
