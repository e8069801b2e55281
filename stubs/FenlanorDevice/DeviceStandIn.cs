// Stand-in for an LED controller (string) on the network: the HTTP API the LandeRix helpers call
// (gestalt, login/verify with a challenge, mode, full layout, movie config, realtime frame),
// bound to loopback. State lives in memory for as long as the process runs.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace FenlanorDevice;

public class DeviceState
{
    public string Name { get; set; } = "Stand-in string";
    public string Mac { get; set; } = "02:00:00:00:05:01";
    public string Uuid { get; set; } = Guid.NewGuid().ToString();
    public string ProductCode { get; set; } = "STD-100";
    public string LedProfile { get; set; } = "RGB";
    /// <summary>Devices sharing a group uid play as one object; Offset orders them.</summary>
    public string GroupUid { get; set; }
    public int GroupOffset { get; set; }
    public string Mode { get; set; } = "movie";
    /// <summary>The led/layout/full document: source, synthesized, coordinates [{x,y,z}].</summary>
    public JsonObject Layout { get; set; }
    public byte[] LastFrame { get; set; }
    internal string Token, ExpectedResponse;
    internal bool Verified;
}

public static class DeviceStandIn
{
    const string Secret = "stand-in device secret";

    public static WebApplication Build(DeviceState state, string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        int LedCount() => state.Layout?["coordinates"]?.AsArray().Count ?? 0;
        IResult Ok(object body) => Results.Json(body);
        bool Authorized(HttpContext c) => state.Verified && state.Token != null && c.Request.Headers["X-Auth-Token"] == state.Token;
        IResult Refused() => Results.Json(new { code = 1104 }, statusCode: 401);

        app.MapGet("/v1/gestalt", () => Ok(new
        {
            device_name = state.Name, mac = state.Mac, uuid = state.Uuid, product_code = state.ProductCode,
            number_of_led = LedCount(), led_profile = state.LedProfile,
            group = new { mode = state.GroupUid == null ? "none" : "slave", uid = state.GroupUid ?? "", size = LedCount(), offset = state.GroupOffset },
            code = 1000
        }));

        app.MapPost("/v1/login", async (HttpContext c) =>
        {
            var body = await JsonSerializer.DeserializeAsync<JsonObject>(c.Request.Body);
            string challenge = (string)body?["challenge"];
            if (string.IsNullOrEmpty(challenge)) return Results.Json(new { code = 1101 }, statusCode: 400);
            state.Token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(8));
            state.ExpectedResponse = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(challenge + Secret))).ToLowerInvariant();
            state.Verified = false;
            return Ok(new Dictionary<string, object>
            {
                ["authentication_token"] = state.Token, ["authentication_token_expires_in"] = 14400,
                ["challenge-response"] = state.ExpectedResponse, ["code"] = 1000
            });
        });

        app.MapPost("/v1/verify", async (HttpContext c) =>
        {
            var body = await JsonSerializer.DeserializeAsync<JsonObject>(c.Request.Body);
            if (c.Request.Headers["X-Auth-Token"] != state.Token || (string)body?["challenge-response"] != state.ExpectedResponse) return Refused();
            state.Verified = true;
            return Ok(new { code = 1000 });
        });

        app.MapGet("/v1/led/mode", (HttpContext c) => Authorized(c) ? Ok(new { mode = state.Mode, code = 1000 }) : Refused());
        app.MapPost("/v1/led/mode", async (HttpContext c) =>
        {
            if (!Authorized(c)) return Refused();
            var body = await JsonSerializer.DeserializeAsync<JsonObject>(c.Request.Body);
            string mode = (string)body?["mode"];
            if (!new[] { "off", "color", "demo", "effect", "movie", "playlist", "rt" }.Contains(mode)) return Results.Json(new { code = 1103 }, statusCode: 400);
            state.Mode = mode;
            return Ok(new { code = 1000 });
        });

        app.MapGet("/v1/led/layout/full", (HttpContext c) =>
        {
            if (!Authorized(c)) return Refused();
            var layout = (JsonObject)(state.Layout?.DeepClone() ?? new JsonObject { ["source"] = "2d", ["coordinates"] = new JsonArray() });
            layout["code"] = 1000;
            return Ok(layout);
        });
        app.MapPost("/v1/led/layout/full", async (HttpContext c) =>
        {
            if (!Authorized(c)) return Refused();
            var body = await JsonSerializer.DeserializeAsync<JsonObject>(c.Request.Body);
            if (body?["coordinates"] is not JsonArray coords || coords.Count != LedCount()) return Results.Json(new { code = 1105 }, statusCode: 400);
            body.Remove("code");
            state.Layout = body;
            return Ok(new { code = 1000 });
        });

        app.MapGet("/v1/led/movie/config", (HttpContext c) => Authorized(c)
            ? Ok(new { frame_delay = 40, leds_number = LedCount(), sync = new { mode = state.GroupUid == null ? "none" : "slave", slave_id = state.GroupUid ?? "", master_id = "" }, code = 1000 })
            : Refused());

        app.MapPost("/v1/led/rt/frame", async (HttpContext c) =>
        {
            if (!Authorized(c)) return Refused();
            if (state.Mode != "rt") return Results.Json(new { code = 1104 }, statusCode: 409);
            using var ms = new MemoryStream();
            await c.Request.Body.CopyToAsync(ms);
            state.LastFrame = ms.ToArray();
            return Ok(new { code = 1000 });
        });
        return app;
    }
}
