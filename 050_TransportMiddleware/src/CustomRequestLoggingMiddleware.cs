/*
 * Logs each request's protocol, method, path and query under its trace identifier, then times the
 * rest of the pipeline and logs the status code and elapsed time.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Transport.Middleware;

public class CustomRequestLoggingMiddleware
{
    private readonly RequestDelegate _next;

    public CustomRequestLoggingMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    /// <summary>
    /// The logger arrives with each call through InvokeAsync, not through the constructor.
    /// </summary>
    public async Task InvokeAsync(HttpContext context, ILogger<CustomRequestLoggingMiddleware> logger)
    {
        logger.LogInformation($"RequestTrace [{context.TraceIdentifier}]. Входящий запрос для ТА: " +
                              $"Протокол: [{context.Request.Protocol}] " +
                              $"Метод: {context.Request.Method} " +
                              $"Путь: {context.Request.Path}" +
                              $"{context.Request.QueryString}");

        var stopwatch = Stopwatch.StartNew();

        // Timing covers only downstream middleware; an exception thrown there skips the closing
        // log entry.
        await _next(context);

        stopwatch.Stop();

        logger.LogInformation(
            $"RequestTrace [{context.TraceIdentifier}]. Статус ответа: {context.Response.StatusCode}. " +
            $"Продолжительность обработки запроса: {stopwatch.Elapsed}");
    }
}
