// Stands in for the vendor's billing back end on loopback: the RPC calls the server makes
// (POST /<short operation id>, protobuf bodies: Subscribe, UpdateCreditCardDetails,
// GetEmailTrackingBeacon), the account server's POST /start-subscription (form in, JSON out), and
// GET /beacon/<key> that records when a tracked email was opened. No card is charged: a subscription
// is unpaid, and refused, unless the caller in this process marked its email paid (MarkPaid).
using System.Collections.Concurrent;
using System.Net;
using ManagerRPC;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using ProtoBuf;

namespace Stubs.ManagerRPC.Server;

public sealed class BillingServerHost : IAsyncDisposable
{
    const string Unpaid = "The card was not charged: the subscription is unpaid.";
    readonly WebApplication app;
    readonly ConcurrentDictionary<string, bool> paid = new(StringComparer.OrdinalIgnoreCase);
    // Customer token -> email of the subscriber it was issued to.
    readonly ConcurrentDictionary<string, string> customers = new();
    readonly ConcurrentDictionary<string, long> beacons = new();

    BillingServerHost(WebApplication app) { this.app = app; }

    public string Address => app.Urls.First() + "/";

    /// <summary>Marks the subscriber with this email paid (only a test's own call does).</summary>
    public void MarkPaid(string email) => paid[email] = true;

    public static async Task<BillingServerHost> StartAsync(int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        var host = new BillingServerHost(app);
        app.MapPost("/start-subscription", async (HttpContext c) =>
        {
            var form = await c.Request.ReadFormAsync();
            var ok = host.IsPaidCustomer(form["CustomerToken"]);
            return Results.Json(new { OK = ok, ErrorMessage = ok ? null : Unpaid });
        });
        app.MapGet("/beacon/{key}", (string key) =>
        {
            host.beacons[key] = DateTime.UtcNow.Ticks;
            return Results.Bytes(Array.Empty<byte>(), "image/gif");
        });
        app.MapPost("/{operation}", async (string operation, HttpContext c) =>
        {
            var body = new MemoryStream();
            await c.Request.Body.CopyToAsync(body);
            body.Position = 0;
            object response = operation switch
            {
                var x when x == Id("17b96c75-9e87-44fb-8789-13832eed1d73") => host.Subscribe(Serializer.Deserialize<SubscribeRequest>(body)),
                var x when x == Id("5f9aa671-16d8-40d7-aa52-8277cbbc4425") => host.Update(Serializer.Deserialize<UpdateCreditCardDetailsRequest>(body)),
                var x when x == Id("ca4f50e6-9e06-4daf-9eaa-d225b9d88ac7") => host.Beacon(Serializer.Deserialize<GetEmailTrackingBeaconRequest>(body)),
                _ => null
            };
            if (response == null)
                return Results.NotFound();
            var output = new MemoryStream();
            Serializer.NonGeneric.Serialize(output, response);
            return Results.Bytes(output.ToArray(), "application/octet-stream");
        });
        await app.StartAsync();
        return host;
    }

    /// <summary>The operation's id in the path, as the client writes it (base64 of the Guid, URL-safe, no padding).</summary>
    static string Id(string guid) => Convert.ToBase64String(new Guid(guid).ToByteArray()).Substring(0, 22).Replace("/", "_").Replace("+", "-");

    bool IsPaidCustomer(string token) => token != null && customers.TryGetValue(token, out var email) && paid.ContainsKey(email);

    SubscribeResponse Subscribe(SubscribeRequest r)
    {
        if (string.IsNullOrWhiteSpace(r.Email) || !paid.ContainsKey(r.Email))
            return new SubscribeResponse { OK = false, Error = Unpaid };
        var token = "cus_" + Guid.NewGuid().ToString("N");
        customers[token] = r.Email;
        return new SubscribeResponse { OK = true, CustomerToken = token };
    }

    UpdateCreditCardDetailsResponse Update(UpdateCreditCardDetailsRequest r) =>
        IsPaidCustomer(r.CustomerToken) ? new UpdateCreditCardDetailsResponse { OK = true } : new UpdateCreditCardDetailsResponse { OK = false, Error = Unpaid };

    GetEmailTrackingBeaconResponse Beacon(GetEmailTrackingBeaconRequest r) =>
        r.Key != null && beacons.TryGetValue(r.Key, out var ticks)
            ? new GetEmailTrackingBeaconResponse { OK = true, Ticks = ticks }
            : new GetEmailTrackingBeaconResponse { NotFound = true };

    /// <summary>Completes when the process is asked to stop (Ctrl+C, SIGTERM).</summary>
    public Task WaitForShutdownAsync() => app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        await app.StopAsync();
        await app.DisposeAsync();
    }
}
