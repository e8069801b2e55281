// Stands in for the feedback (issue) collector server that ZenbeTra's FeedbackService posts to:
// on 127.0.0.1 (a free port), POST rest/collectors/1.0/tempattachment/<collector>?filename=&size=
// keeps the body as an attachment and answers {"name", "id"}; POST
// rest/collectors/1.0/template/custom/<collector> keeps the form fields as one feedback.
using System.Net;
using System.Text;
using System.Text.Json;
using LoopbackHttp;

namespace FeedbackCollector.Server;

public sealed class FeedbackCollectorServer : IDisposable
{
    private readonly LoopbackListener _listener;

    public Uri BaseAddress => _listener.BaseAddress;

    /// <summary>The feedbacks received, each its form fields in the order sent.</summary>
    public List<List<KeyValuePair<string, string>>> Feedbacks { get; } = new();

    /// <summary>The attachments received by id: file name and bytes.</summary>
    public Dictionary<string, (string Name, byte[] Data)> Attachments { get; } = new();

    public FeedbackCollectorServer()
    {
        _listener = new LoopbackListener(Serve);
    }

    public void Dispose() => _listener.Dispose();

    private async Task Serve(HttpListenerContext context)
    {
        var request = context.Request;
        using var body = new MemoryStream();
        await request.InputStream.CopyToAsync(body);
        var path = request.Url!.AbsolutePath.Trim('/');
        var answer = "";
        context.Response.StatusCode = 404;
        if (request.HttpMethod == "POST" && path.StartsWith("rest/collectors/1.0/tempattachment/"))
        {
            var name = request.QueryString["filename"] ?? "";
            lock (Attachments)
            {
                var id = (Attachments.Count + 1).ToString();
                Attachments[id] = (name, body.ToArray());
                answer = JsonSerializer.Serialize(new { name, id });
            }
            context.Response.StatusCode = 200;
        }
        else if (request.HttpMethod == "POST" && path.StartsWith("rest/collectors/1.0/template/custom/"))
        {
            var fields = Encoding.UTF8.GetString(body.ToArray()).Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('=', 2))
                .Select(kv => new KeyValuePair<string, string>(WebUtility.UrlDecode(kv[0]), WebUtility.UrlDecode(kv.Length > 1 ? kv[1] : "")))
                .ToList();
            lock (Feedbacks) Feedbacks.Add(fields);
            context.Response.StatusCode = 200;
        }
        context.Response.ContentType = "application/json";
        await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(answer));
        context.Response.Close();
    }
}
