// Stands in for NorraLia's web service, which can't be had: on 127.0.0.1 it serves the print
// configuration zip (/config/configuration-1.0.zip, built from a print server Configuration folder
// whose tag printer becomes "CAPrinter" at the given address), consignor find / challenge /
// authenticate (/api/find, /api/auth), the inventory of the signed-in consignor (/api/inventory,
// filtered by createdSince and noLabelPrinted), marking items as printed (/api/inventory/printed)
// and the newest version (/api/version). Consignors and items live in memory.
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Stubs.NorraLiaService
{
    public sealed class Consignor
    {
        public long Id { get; init; }
        public string AssignedId { get; init; }
        public string Store { get; init; }
        public string Password { get; init; }
    }

    public sealed class Item
    {
        public long ConsignorId { get; init; }
        public string SKU { get; init; }
        public string ItemName { get; init; }
        public decimal Price { get; init; }
        public DateTime Date { get; init; }
        public int Quantity { get; init; } = 1;
        public bool LabelPrinted { get; set; }
    }

    public sealed class NorraLiaService : IAsyncDisposable
    {
        private readonly WebApplication _app;
        private readonly Dictionary<long, (string Time, string Challenge)> _challenges = new();
        private readonly Dictionary<string, long> _tokens = new();
        private readonly object _lock = new();

        public List<Consignor> Consignors { get; } = new()
        {
            new Consignor { Id = 42, AssignedId = "C100", Store = "Main Street", Password = "secret" },
        };

        public List<Item> Items { get; } = new()
        {
            new Item { ConsignorId = 42, SKU = "10042", ItemName = "Blue scarf", Price = 12.50m, Date = new DateTime(2026, 11, 2) },
            new Item { ConsignorId = 42, SKU = "10043", ItemName = "Wool hat", Price = 8.00m, Date = new DateTime(2026, 12, 1), Quantity = 2 },
            new Item { ConsignorId = 42, SKU = "10044", ItemName = "Old lamp", Price = 30.00m, Date = new DateTime(2026, 10, 5), LabelPrinted = true },
        };

        /// <summary>The bodies of the printed notifications received, in order.</summary>
        public List<JsonNode> PrintedNotifications { get; } = new();

        /// <summary>How many of the next printed notifications to answer with a server error.</summary>
        public int FailNextPrintedNotifications { get; set; }

        public string BaseUrl { get; }

        public NorraLiaService(int port, string configurationFolder, string printerAddress)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            _app = builder.Build();
            _app.MapGet("/config/configuration-1.0.zip", () => Results.File(BuildConfigurationZip(configurationFolder, printerAddress), "application/zip"));
            _app.MapGet("/api/version", (HttpRequest r) => Results.Json(new { version = "1.4", url = $"http://{r.Host}/download/NorraLia-1.4" }));
            _app.MapGet("/api/find/{assignedId}", (string assignedId, string store) =>
            {
                var consignor = Consignors.FirstOrDefault(c => c.AssignedId == assignedId && c.Store == store);
                return consignor == null ? Reason(HttpStatusCode.NotFound, "Consignor not found") : Results.Json(new { data = consignor.Id });
            });
            _app.MapGet("/api/auth/{id:long}", (long id) =>
            {
                if (!Consignors.Any(c => c.Id == id))
                    return Reason(HttpStatusCode.NotFound, "Consignor not found");
                var challenge = (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(), Convert.ToHexString(RandomNumberGenerator.GetBytes(16)));
                lock (_lock) _challenges[id] = challenge;
                return Results.Json(new { time = challenge.Item1, challenge = challenge.Item2, consignorId = id.ToString(), strategy = (string)null }, statusCode: 201);
            });
            _app.MapPost("/api/auth/{id:long}/challenge", async (long id, HttpRequest request) =>
            {
                var body = await JsonNode.ParseAsync(request.Body);
                var consignor = Consignors.FirstOrDefault(c => c.Id == id);
                (string Time, string Challenge) challenge;
                lock (_lock)
                    if (consignor == null || !_challenges.Remove(id, out challenge))
                        return Reason(HttpStatusCode.BadRequest, "No challenge was asked for");
                string hashed = Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(consignor.Password)));
                string expected = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(challenge.Time + id + challenge.Challenge + hashed)));
                if ((string)body?["hash"] != expected)
                    return Reason(HttpStatusCode.Unauthorized, "Wrong consignor id or password");
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                lock (_lock) _tokens[token] = id;
                return Results.Json(new { result = "ok", data = new { auth = token, consignor = new { consignor.AssignedId, LocationName = consignor.Store } } });
            });
            _app.MapGet("/api/inventory", (HttpRequest request, long? createdSince, bool? noLabelPrinted) =>
            {
                if (!TryConsignor(request, out long consignorId))
                    return Reason(HttpStatusCode.Unauthorized, "Please sign in again");
                DateTime? since = createdSince.HasValue ? DateTimeOffset.FromUnixTimeMilliseconds(createdSince.Value).LocalDateTime : null;
                lock (_lock)
                    return Results.Json(Items
                        .Where(i => i.ConsignorId == consignorId && (since == null || i.Date >= since) && (noLabelPrinted != true || !i.LabelPrinted))
                        .Select(i => new
                        {
                            i.SKU, i.ItemName, i.Price, i.Date, i.Quantity,
                            TagData = new Dictionary<string, string> { ["Price"] = i.Price.ToString("$0.00"), ["SKU"] = i.SKU }
                        }).ToList(), new JsonSerializerOptions());
            });
            _app.MapPost("/api/inventory/printed", async (HttpRequest request) =>
            {
                if (!TryConsignor(request, out long consignorId))
                    return Reason(HttpStatusCode.Unauthorized, "Please sign in again");
                var body = await JsonNode.ParseAsync(request.Body);
                lock (_lock)
                {
                    PrintedNotifications.Add(body);
                    if (FailNextPrintedNotifications > 0)
                    {
                        FailNextPrintedNotifications--;
                        return Reason(HttpStatusCode.ServiceUnavailable, "Try again later");
                    }
                    var skus = body?["printed"]?.AsArray().Select(s => (string)s).ToHashSet() ?? new HashSet<string>();
                    foreach (var item in Items.Where(i => i.ConsignorId == consignorId && skus.Contains(i.SKU)))
                        item.LabelPrinted = true;
                }
                return Results.Json(new { result = "ok" });
            });
            _app.StartAsync().GetAwaiter().GetResult();
            BaseUrl = _app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>()
                .Features.Get<Microsoft.AspNetCore.Hosting.Server.Features.IServerAddressesFeature>().Addresses.First().TrimEnd('/');
        }

        private bool TryConsignor(HttpRequest request, out long consignorId)
        {
            consignorId = 0;
            lock (_lock)
                return _tokens.TryGetValue(request.Headers["X-Consignor-Auth"].ToString(), out consignorId);
        }

        private static IResult Reason(HttpStatusCode status, string text) =>
            Results.Json(new { reason = new { text } }, statusCode: (int)status);

        /// <summary>The print server's Configuration folder, zipped, its tag printer named CAPrinter at the printer address.</summary>
        private static byte[] BuildConfigurationZip(string configurationFolder, string printerAddress)
        {
            string[] address = printerAddress.Split(':');
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                foreach (string file in Directory.GetFiles(configurationFolder, "*", SearchOption.AllDirectories))
                {
                    string name = Path.GetRelativePath(configurationFolder, file).Replace('\\', '/');
                    string text = File.ReadAllText(file);
                    if (name == "TPS.config")
                    {
                        text = text.Replace("<xItem Name=\"Tag Printer\"", "<xItem Name=\"CAPrinter\"");
                        text = Regex.Replace(text, @"IPAddress:=[\d.]+\|Port:=\d+", $"IPAddress:={address[0]}|Port:={address[1]}");
                    }
                    using var writer = new StreamWriter(archive.CreateEntry(name).Open());
                    writer.Write(text);
                }
            }
            return zip.ToArray();
        }

        /// <summary>Ends when the host stops (SIGTERM, SIGINT).</summary>
        public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

        public async ValueTask DisposeAsync() => await _app.DisposeAsync();
    }
}
