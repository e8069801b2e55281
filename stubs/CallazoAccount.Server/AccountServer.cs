// Stands in for the cloud account server that ZenbeTra's CallazoAccountService talks to: one
// account, kept in memory, served on 127.0.0.1 (a free port) with the routes the client calls:
// auth/refresh, auth/logout, devices and bookmarks (paged GET, POST, PUT, POST …/delete).
// Calls other than auth/refresh need "Authorization: Bearer <access token>"; a refused token or
// refresh token gives 401.
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using LoopbackHttp;

namespace CallazoAccount.Server;

public sealed class AccountServer : IDisposable
{
    private readonly LoopbackListener _listener;
    private readonly Dictionary<string, List<JsonObject>> _items = new() { ["devices"] = new(), ["bookmarks"] = new() };
    private readonly object _lock = new();
    private int _nextId = 1;

    public string AccessToken { get; private set; }
    public string RefreshToken { get; private set; }
    public Uri BaseAddress => _listener.BaseAddress;

    public AccountServer(string accessToken, string refreshToken)
    {
        AccessToken = accessToken;
        RefreshToken = refreshToken;
        _listener = new LoopbackListener(Serve);
    }

    /// <summary>The account's items ("devices" or "bookmarks") as the server holds them.</summary>
    public IReadOnlyList<JsonObject> Items(string kind)
    {
        lock (_lock)
            return _items[kind].Select(i => (JsonObject)i.DeepClone()).ToList();
    }

    public void Dispose() => _listener.Dispose();

    private async Task Serve(HttpListenerContext context)
    {
        var (status, body) = Handle(context.Request);
        var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        await context.Response.OutputStream.WriteAsync(bytes);
        context.Response.Close();
    }

    private (int, string) Handle(HttpListenerRequest request)
    {
        var path = request.Url!.AbsolutePath.Trim('/');
        var input = new StreamReader(request.InputStream).ReadToEnd();
        lock (_lock)
        {
            if (path == "auth/refresh")
            {
                var token = JsonNode.Parse(input)?["refreshToken"]?.GetValue<string>();
                if (token != RefreshToken)
                    return Error(401, "Invalid refresh token.");
                AccessToken = Guid.NewGuid().ToString("N");
                RefreshToken = Guid.NewGuid().ToString("N");
                return (200, new JsonObject { ["accessToken"] = AccessToken, ["sessionToken"] = Guid.NewGuid().ToString("N"), ["refreshToken"] = RefreshToken }.ToJsonString());
            }

            if (request.Headers["Authorization"] != $"Bearer {AccessToken}" || AccessToken is null)
                return Error(401, "Not signed in.");

            if (path == "auth/logout")
            {
                AccessToken = null;
                return (200, "{}");
            }

            var parts = path.Split('/');
            if (!_items.TryGetValue(parts[0], out var items))
                return Error(404, "No such route.");

            if (parts.Length == 2 && parts[1] == "delete" && request.HttpMethod == "POST")
            {
                var ids = JsonNode.Parse(input)!.AsObject().First().Value!.AsArray().Select(n => n!.GetValue<int>()).ToHashSet();
                items.RemoveAll(i => ids.Contains(i["id"]!.GetValue<int>()));
                return (200, "{}");
            }

            switch (request.HttpMethod)
            {
                case "GET":
                    var size = int.Parse(request.QueryString["pageSize"] ?? "30");
                    var page = int.Parse(request.QueryString["page"] ?? "1");
                    var results = new JsonArray(items.Skip((page - 1) * size).Take(size).Select(i => i.DeepClone()).ToArray());
                    return (200, new JsonObject { ["results"] = results, ["next"] = page * size < items.Count ? page + 1 : null }.ToJsonString());
                case "POST":
                case "PUT":
                    var answer = new JsonArray();
                    foreach (var item in JsonNode.Parse(input)!.AsArray().Select(n => n!.AsObject()))
                    {
                        var id = item["id"]?.GetValue<int?>();
                        if (request.HttpMethod == "PUT" && id is not null)
                            items.RemoveAll(i => i["id"]!.GetValue<int>() == id);
                        else
                            item["id"] = _nextId++;
                        items.Add(item);
                        answer.Add(item.DeepClone());
                    }
                    return (200, answer.ToJsonString());
                default:
                    return Error(405, "Method not allowed.");
            }
        }
    }

    private static (int, string) Error(int status, string message)
        => (status, new JsonObject { ["message"] = message, ["track"] = Guid.NewGuid().ToString("N") }.ToJsonString());
}
