// Stands in for the cloud recording service that ZenbeTra's RecordingServiceClient calls: the
// recordings of subscriptions, kept in memory, served on 127.0.0.1 (a free port) with the routes
// storages, records (paged, filtered by period and storage), videos/{key} and thumbnails/{key}.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using LoopbackHttp;

namespace RecordingService.Server;

public sealed class RecordingServer : IDisposable
{
    private sealed record Recording(string Subscription, string Serial, int Id, string StorageKey, DateTime StartedAt, byte[] Video, byte[] Thumbnail);

    private readonly LoopbackListener _listener;
    private readonly List<Recording> _recordings = new();
    private readonly object _lock = new();

    public Uri BaseAddress => _listener.BaseAddress;

    public RecordingServer()
    {
        _listener = new LoopbackListener(Serve);
    }

    public void AddRecording(string subscription, string serial, string storageKey, DateTime startedAt, byte[] video, byte[] thumbnail)
    {
        lock (_lock)
            _recordings.Add(new Recording(subscription, serial, _recordings.Count + 1, storageKey, startedAt, video, thumbnail));
    }

    public void Dispose() => _listener.Dispose();

    private async Task Serve(HttpListenerContext context)
    {
        var (status, body, type) = Handle(context.Request);
        context.Response.StatusCode = status;
        context.Response.ContentType = type;
        await context.Response.OutputStream.WriteAsync(body);
        context.Response.Close();
    }

    private (int, byte[], string) Handle(HttpListenerRequest request)
    {
        var path = request.Url!.AbsolutePath.Trim('/').Split('/');
        var query = request.QueryString;
        lock (_lock)
        {
            var mine = _recordings.Where(r => r.Subscription == query["subscriptionCode"]).ToList();
            switch (path[0])
            {
                case "storages":
                    var storages = new JsonArray(mine.GroupBy(r => r.Serial).Select(g => (JsonNode)new JsonObject
                    {
                        ["serialNumber"] = g.Key, ["usedBytes"] = g.Sum(r => (long)r.Video.Length), ["totalBytes"] = 1L << 30
                    }).ToArray());
                    return Json(storages);
                case "records":
                    var from = query["initialDate"] is { } i ? DateTime.Parse(i, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : DateTime.MinValue;
                    var to = query["finalDate"] is { } f ? DateTime.Parse(f, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : DateTime.MaxValue;
                    var page = int.Parse(query["page"] ?? "1");
                    var limit = int.Parse(query["limit"] ?? "50");
                    var found = mine.Where(r => r.StartedAt >= from && r.StartedAt <= to && (query["storageId"] is null || r.Serial == query["storageId"]))
                        .OrderBy(r => r.StartedAt).ToList();
                    var records = new JsonArray(found.Skip((page - 1) * limit).Take(limit).Select(r => (JsonNode)new JsonObject
                    {
                        ["id"] = r.Id, ["size"] = r.Video.Length, ["startedRecordingAt"] = r.StartedAt.ToString("o", CultureInfo.InvariantCulture),
                        ["storageKey"] = r.StorageKey, ["thumbnailUrl"] = $"thumbnails/{r.StorageKey}"
                    }).ToArray());
                    return Json(new JsonObject { ["records"] = records, ["total"] = found.Count, ["page"] = page });
                case "videos" or "thumbnails" when path.Length == 2:
                    var recording = _recordings.FirstOrDefault(r => r.StorageKey == Uri.UnescapeDataString(path[1]));
                    if (recording is null)
                        return (404, Array.Empty<byte>(), "text/plain");
                    return (200, path[0] == "videos" ? recording.Video : recording.Thumbnail, "application/octet-stream");
                default:
                    return (404, Array.Empty<byte>(), "text/plain");
            }
        }
    }

    private static (int, byte[], string) Json(JsonNode node) => (200, Encoding.UTF8.GetBytes(node.ToJsonString()), "application/json");
}
