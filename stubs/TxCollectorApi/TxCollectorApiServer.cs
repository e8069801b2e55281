// Stand-in for the TxCollector API server: routes and error answers (see Program.cs).
using System.Text.Json;
using TxCollector.Common.Errors;
using TxCollector.Common.Errors.Base;
using TxCollector.Common.Errors.Exceptions;
using TxCollector.Common.Errors.Models;
using TxCollector.Desktop.Abstractions.Dto.FileUpload;
using TxCollector.Desktop.Abstractions.Dto.Start;

namespace TxCollectorApi;

public static class TxCollectorApiServer
{
    /// <summary>
    /// Settings: DataFolder (where collections are kept), MaxFileSize and ChunkSize in bytes, Urls (loopback only).
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("http://127.0.0.1:5077");
        var store = new CollectionStore(
            builder.Configuration["DataFolder"] ?? Path.Combine(AppContext.BaseDirectory, "txcollector-data"),
            builder.Configuration.GetValue("MaxFileSize", 200L * 1024 * 1024),
            builder.Configuration.GetValue("ChunkSize", 1024 * 1024));
        builder.Services.AddSingleton(store);
        builder.Services.Configure<RouteHandlerOptions>(options => options.ThrowOnBadRequest = true);

        var app = builder.Build();
        app.Use(AnswerErrors);

        app.MapGet("/api/v1/ping", () => "pong");
        app.MapPost("/api/v1/start", (StartBody body) => new PreparedInfo { DiagNumber = store.Start(body) });
        app.MapPost("/api/v1/{diag}/pc", (string diag, JsonElement body) => store.SaveData(diag, "pc", body));
        app.MapPost("/api/v1/{diag}/software", (string diag, JsonElement body) => store.SaveData(diag, "software", body));
        app.MapPost("/api/v1/{diag}/certs/{storage}", (string diag, string storage, JsonElement body) => store.SaveData(diag, "certs_" + storage, body));
        app.MapPost("/api/v1/{diag}/crypto-storages", (string diag, JsonElement body) => store.SaveData(diag, "crypto_storages", body));
        app.MapPost("/api/v1/{diag}/files", (string diag, UploadStart body) => store.StartFile(diag, body));
        app.MapPost("/api/v1/{diag}/files/{fileId:guid}/chunks/{index:int}",
            async (string diag, Guid fileId, int index, HttpRequest request) => await store.SaveChunk(diag, fileId, index, request.Body));
        app.MapPost("/api/v1/{diag}/files/{fileId:guid}/complete", (string diag, Guid fileId) => store.CompleteFile(diag, fileId));
        app.MapPost("/api/v1/{diag}/bind/{subDiag}", (string diag, string subDiag, JsonElement body) =>
            store.Bind(diag, subDiag, body.TryGetProperty("comment", out var comment) ? comment.GetString() : null));
        return app;
    }

    /// <summary>
    /// An ApiException becomes its status code with the error body; an unreadable JSON body is InvalidJson;
    /// anything else is a GeneralException with status 500.
    /// </summary>
    private static async Task AnswerErrors(HttpContext context, Func<Task> next)
    {
        try
        {
            await next();
        }
        catch (Exception exception)
        {
            var apiException = exception switch
            {
                ApiException api => api,
                BadHttpRequestException or JsonException => new InvalidJsonException(exception.Message),
                _ => new ApiException(exception.Message, 500, TxCollectorErrors.GeneralException)
            };
            context.Response.StatusCode = apiException.StatusCode;
            await context.Response.WriteAsJsonAsync(new InvalidModelInternalError
            {
                Error = apiException.Error,
                ErrorCode = (int)apiException.Error,
                ErrorId = apiException.ErrorId,
                ErrorText = apiException.Message,
                Arguments = apiException.ErrorFields
            });
        }
    }
}
