// Stands in for the operator's integration API and auth service:
// POST /api/v1/auth/certificate issues a session token, enveloped (PKCS#7) to the certificate sent;
// the document-exchange routes take that token in the Session-token header and answer 401 when it is
// unknown or expired, or 401 with ApiErrorCode 1150 when the abonent's tariff has expired;
// pending-package-chains lists the chains queued with POST /stub/package-chains (body: optional
// {"Decrypt": <decryption data>, "Sign": <signing data>}), decryption-data and signing-data give them
// back, and processing-error, decrypt and sign record what the agent posts (GET /stub/results).
// "Sign" may be an array of rounds of signing data: sign answers WaitingForAdditionalSign for a package
// until it has been signed in each round that holds it, and signing-data with its packageId gives that
// package's part of its next round.
// Auto-import: POST /connect/token renews an access token for a refresh token (OAuth 2 refresh_token
// grant; POST /stub/tokens issues a first pair); /api/v1/import/upload takes a file (whole, or in
// chunks with Index, FileSize and ImportItemId) with a Bearer access token, importDraftAsync imports
// it as a draft (an .xml file must be well-formed XML; 400 with ApiErrorCode 1230 when done before)
// and /api/v1/import/status tells how the import ended; GET /stub/drafts lists the drafts.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.OperatorApi;

public sealed class OperatorApiHost : IAsyncDisposable
{
    private const string BasePerformPath = "/api/v1/document-exchange";
    // The agent reads the property names as written (PascalCase).
    private static readonly JsonSerializerOptions Json = new();
    private readonly WebApplication _app;

    private OperatorApiHost(WebApplication app, int port)
    {
        _app = app;
        Port = port;
    }

    public int Port { get; }
    public string Address => $"http://127.0.0.1:{Port}";
    public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromMinutes(30);
    public ConcurrentDictionary<string, (Guid AbonentId, DateTime ExpiresAt)> Sessions { get; } = new();
    public ConcurrentDictionary<Guid, bool> TariffExpiredAbonents { get; } = new();
    public ConcurrentQueue<Guid> PendingPackageChains { get; } = new();
    public ConcurrentQueue<string> Requests { get; } = new();
    public ConcurrentDictionary<Guid, JsonElement> ChainData { get; } = new();
    public ConcurrentQueue<JsonElement> Posted { get; } = new();
    /// <summary>The rounds of signing data each package of a chain has been signed in.</summary>
    public ConcurrentDictionary<(Guid Chain, Guid Package), int> SignedRounds { get; } = new();
    /// <summary>
    /// Envelopes (PKCS#7) content to a certificate (DER); by default with .NET's CMS, which takes RSA
    /// certificates; a GOST certificate needs the crypto provider (the tests set the crypto stand-in's).
    /// </summary>
    public Func<byte[], byte[], byte[]> Envelope { get; set; } = EnvelopeCms;

    public static byte[] EnvelopeCms(byte[] certificate, byte[] content)
    {
        var envelope = new EnvelopedCms(new ContentInfo(content));
        envelope.Encrypt(new CmsRecipient(X509CertificateLoader.LoadCertificate(certificate)));
        return envelope.Encode();
    }
    public ConcurrentDictionary<string, DateTime> AccessTokens { get; } = new();
    public ConcurrentDictionary<string, DateTime> RefreshTokens { get; } = new();
    public ConcurrentDictionary<Guid, ImportItem> ImportItems { get; } = new();

    /// <summary>An uploaded file; Status is null until its draft import is asked for.</summary>
    public sealed class ImportItem
    {
        public string FileName { get; set; }
        public MemoryStream Content { get; } = new();
        public string Status { get; set; }
        public string Message { get; set; }
    }

    public static async Task<OperatorApiHost> StartAsync(int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
        var app = builder.Build();
        var host = new OperatorApiHost(app, port);
        app.Use(async (context, next) =>
        {
            host.Requests.Enqueue($"{context.Request.Method} {context.Request.Path}");
            await next();
        });
        app.MapPost("/api/v1/auth/certificate", async (HttpRequest request) =>
        {
            using var body = await JsonDocument.ParseAsync(request.Body);
            var abonentId = body.RootElement.GetProperty("AbonentId").GetGuid();
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            byte[] envelope;
            try
            {
                envelope = host.Envelope(Convert.FromBase64String(body.RootElement.GetProperty("CertificateBody").GetString()),
                    Encoding.UTF8.GetBytes(token));
            }
            catch (Exception e) when (e is FormatException or CryptographicException)
            {
                return Error(HttpStatusCode.Unauthorized, 0, "The certificate can't be read");
            }
            host.Sessions[token] = (abonentId, DateTime.UtcNow + host.TokenLifetime);
            return Results.Json(new { Token = Convert.ToBase64String(envelope) }, Json);
        });
        app.MapGet(BasePerformPath + "/pending-package-chains", (HttpRequest request) =>
            host.Authorize(request) ?? Results.Json(new { PackageChainIds = host.TakePendingChains() }, Json));
        app.MapGet(BasePerformPath + "/decryption-data", (HttpRequest request, Guid packageChainId) =>
            host.Authorize(request) ?? host.ChainPart(packageChainId, "Decrypt"));
        app.MapGet(BasePerformPath + "/signing-data", (HttpRequest request, Guid packageChainId, Guid? packageId) =>
            host.Authorize(request) ?? host.SigningData(packageChainId, packageId));
        foreach (var route in new[] { "processing-error", "decrypt", "sign" })
        {
            app.MapPost(BasePerformPath + "/" + route, async (HttpRequest request) =>
            {
                if (host.Authorize(request) is { } denied)
                {
                    return denied;
                }
                using var body = await JsonDocument.ParseAsync(request.Body);
                var posted = body.RootElement.Clone();
                host.Posted.Enqueue(posted);
                if (route != "sign")
                {
                    return Results.Ok();
                }
                var chainId = posted.GetProperty("PackageChainId").GetGuid();
                return Results.Json(new
                {
                    PackageChainId = chainId,
                    PackageSignResults = posted.GetProperty("SignedPackages").EnumerateArray()
                        .Select(q => q.GetProperty("PackageId").GetGuid())
                        .Select(id => new { PackageId = id, SignStatus = host.Signed(chainId, id) })
                }, Json);
            });
        }
        app.MapPost("/stub/package-chains", async (HttpRequest request, Guid id) =>
        {
            if (request.ContentLength > 0)
            {
                using var body = await JsonDocument.ParseAsync(request.Body);
                host.ChainData[id] = body.RootElement.Clone();
            }
            host.PendingPackageChains.Enqueue(id);
            return Results.Ok();
        });
        app.MapGet("/stub/results", () => Results.Json(host.Posted, Json));
        app.MapPost("/stub/tokens", () => host.IssueTokens());
        app.MapPost("/connect/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            return form["grant_type"] == "refresh_token" && host.RefreshTokens.TryRemove(form["refresh_token"].ToString(), out var expires)
                   && expires > DateTime.UtcNow
                ? host.IssueTokens()
                : Results.Json(new { error = "invalid_grant" }, Json, statusCode: 400);
        });
        app.MapPost("/api/v1/import/upload", async (HttpRequest request) =>
        {
            if (host.AuthorizeBearer(request) is { } denied)
            {
                return denied;
            }
            var form = await request.ReadFormAsync();
            var file = form.Files.FirstOrDefault();
            if (file == null || file.Length == 0)
            {
                return Error(HttpStatusCode.BadRequest, 0, "No file");
            }
            // A chunk names its item; a whole file gets a new one.
            var id = Guid.TryParse(form["ImportItemId"], out var itemId) ? itemId : Guid.NewGuid();
            var item = host.ImportItems.GetOrAdd(id, _ => new ImportItem { FileName = file.FileName });
            lock (item)
            {
                file.CopyTo(item.Content);
            }
            return Results.Json(id, Json);
        });
        app.MapPost("/api/v1/documents/importDraftAsync", (HttpRequest request, Guid importItemId) =>
        {
            if (host.AuthorizeBearer(request) is { } denied)
            {
                return denied;
            }
            if (!host.ImportItems.TryGetValue(importItemId, out var item))
            {
                return Error(HttpStatusCode.BadRequest, 0, "Unknown import item");
            }
            if (item.Status != null)
            {
                return Error(HttpStatusCode.BadRequest, 1230, "The file is already imported");
            }
            item.Status = "InProgress";
            try
            {
                if (item.FileName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                {
                    System.Xml.Linq.XDocument.Load(new MemoryStream(item.Content.ToArray()));
                }
                (item.Status, item.Message) = ("Success", "Draft created");
            }
            catch (System.Xml.XmlException e)
            {
                (item.Status, item.Message) = ("Error", e.Message);
            }
            return Results.Ok();
        });
        app.MapGet("/api/v1/import/status", (HttpRequest request, Guid importItemId) =>
            host.AuthorizeBearer(request) ?? (host.ImportItems.TryGetValue(importItemId, out var item) && item.Status != null
                ? Results.Json(new { ImportItemId = importItemId, item.Status, item.Message }, Json)
                : Results.NotFound()));
        app.MapGet("/stub/drafts", () => Results.Json(host.ImportItems
            .Where(q => q.Value.Status == "Success")
            .Select(q => new { Id = q.Key, q.Value.FileName, Content = Encoding.UTF8.GetString(q.Value.Content.ToArray()) }), Json));
        await app.StartAsync();
        return host;
    }

    private IResult ChainPart(Guid packageChainId, string part) =>
        ChainData.TryGetValue(packageChainId, out var data) && data.TryGetProperty(part, out var value)
            ? Results.Json(value, Json)
            : Results.NotFound();

    /// <summary>The rounds of signing data queued for a chain: one, or each of an array.</summary>
    private JsonElement[] SignRounds(Guid packageChainId) =>
        !ChainData.TryGetValue(packageChainId, out var data) || !data.TryGetProperty("Sign", out var sign) ? []
        : sign.ValueKind == JsonValueKind.Array ? sign.EnumerateArray().ToArray() : [sign];

    /// <summary>The rounds that hold a package, with the package's part of each alone.</summary>
    private List<JsonObject> PackageRounds(Guid packageChainId, Guid packageId) =>
        SignRounds(packageChainId).Select(round => (JsonObject)JsonNode.Parse(round.GetRawText()))
            .Select(round =>
            {
                var parts = round["PackagesForSign"]!.AsArray().Where(q => q!["PackageId"]!.GetValue<Guid>() == packageId)
                    .Select(q => q!.DeepClone()).ToArray();
                round["PackagesForSign"] = new JsonArray(parts);
                return parts.Length > 0 ? round : null;
            })
            .Where(round => round != null).ToList();

    /// <summary>Without a package, the chain's first round; with one, the package's next round.</summary>
    private IResult SigningData(Guid packageChainId, Guid? packageId)
    {
        if (packageId == null)
        {
            var rounds = SignRounds(packageChainId);
            return rounds.Length > 0 ? Results.Json(rounds[0], Json) : Results.NotFound();
        }
        var next = PackageRounds(packageChainId, packageId.Value).ElementAtOrDefault(SignedRounds.GetValueOrDefault((packageChainId, packageId.Value)));
        return next != null ? Results.Json(next, Json) : Results.NotFound();
    }

    /// <summary>Counts a round signed for a package; it waits for another while a later round holds it.</summary>
    private string Signed(Guid packageChainId, Guid packageId)
    {
        var signed = SignedRounds.AddOrUpdate((packageChainId, packageId), 1, (_, count) => count + 1);
        return signed < PackageRounds(packageChainId, packageId).Count ? "WaitingForAdditionalSign" : "Signed";
    }

    private List<Guid> TakePendingChains()
    {
        var chains = new List<Guid>();
        while (PendingPackageChains.TryDequeue(out var id))
        {
            chains.Add(id);
        }
        return chains;
    }

    /// <summary>Null when the session token is good; else the 401 answer.</summary>
    private IResult Authorize(HttpRequest request)
    {
        var token = request.Headers["Session-token"].ToString();
        if (!Sessions.TryGetValue(token, out var session) || session.ExpiresAt < DateTime.UtcNow)
        {
            return Error(HttpStatusCode.Unauthorized, 0, "The session token is unknown or expired");
        }
        return TariffExpiredAbonents.ContainsKey(session.AbonentId)
            ? Error(HttpStatusCode.Unauthorized, 1150, "The abonent's tariff has expired")
            : null;
    }

    private IResult IssueTokens()
    {
        var access = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        var refresh = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        AccessTokens[access] = DateTime.UtcNow + TokenLifetime;
        RefreshTokens[refresh] = DateTime.UtcNow.AddDays(30);
        return Results.Json(new
        {
            access_token = access, refresh_token = refresh, expires_in = (int)TokenLifetime.TotalSeconds,
            refresh_expires_in = (int)TimeSpan.FromDays(30).TotalSeconds
        }, Json);
    }

    private IResult AuthorizeBearer(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ") && AccessTokens.TryGetValue(header[7..], out var expires) && expires > DateTime.UtcNow
            ? null
            : Error(HttpStatusCode.Unauthorized, 0, "The access token is unknown or expired");
    }

    private static IResult Error(HttpStatusCode status, int apiErrorCode, string description) =>
        Results.Json(new { Details = description, ApiErrorCode = apiErrorCode, CommonDescription = description, StatusCode = (int)status },
            Json, statusCode: (int)status);

    /// <summary>Ends when the process is asked to stop (Ctrl+C, SIGTERM).</summary>
    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
    }
}
