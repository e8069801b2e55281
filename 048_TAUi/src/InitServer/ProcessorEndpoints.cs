using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Processor.Interfaces;
using TA.Services.Interfaces.Http;
using Transport.Interfaces;
using Transport.Interfaces.Enums;
using Transport.Interfaces.WebSocketHandling;

namespace TA.Ui.InitServer;

/// <summary>
/// The agent's transport: a client's JSON request, over HTTP or a web socket, is passed to the
/// processor and its answer written back.
/// </summary>
public static class ProcessorEndpoints
{
    /// <summary>
    /// One request per POST; the body is buffered, as the processor reads it twice (method name, then input).
    /// </summary>
    public static async Task ProcessHttp(HttpContext context)
    {
        if (!IsClientSessionValid(context))
        {
            return;
        }
        context.Request.EnableBuffering();
        var processor = context.RequestServices.GetRequiredService<IProcessor>();
        await using Stream answer = await processor.Process(context.Request.Body, context.TraceIdentifier, context.RequestAborted);
        if (answer == null)
        {
            return;
        }
        context.Response.ContentType = "application/json";
        answer.Position = 0;
        await answer.CopyToAsync(context.Response.Body, context.RequestAborted);
    }

    /// <summary>
    /// One request per message, all of a connection in one scope (a hash begun by one request is
    /// continued by the next); a PIN asked while it runs goes to the client over the same socket
    /// (ClientPasswordHandler).
    /// </summary>
    public static async Task ProcessWebSocket(HttpContext context)
    {
        if (!IsClientSessionValid(context))
        {
            return;
        }
        using WebSocket socket = await context.WebSockets.AcceptWebSocketAsync();
        var handler = new SocketHandler(socket, context.RequestAborted);
        using IServiceScope scope = context.RequestServices.CreateScope();
        scope.ServiceProvider.GetServices<IPasswordHandler>()
            .Single(h => h.ProcessingType == ProcessingType.StandardLowerFrontEnd).AddHandler(handler);
        var processor = scope.ServiceProvider.GetRequiredService<IProcessor>();
        while (socket.State == WebSocketState.Open)
        {
            Stream request = await handler.ReceiveMessage();
            if (request == null)
            {
                break;
            }
            await using Stream answer = await processor.Process(request, context.TraceIdentifier, context.RequestAborted);
            if (answer != null)
            {
                answer.Position = 0;
                await handler.SendMessage(answer);
            }
        }
        if (socket.State == WebSocketState.CloseReceived)
        {
            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
        }
    }

    /// <summary>
    /// A client of another user's session (041's ClientSessionCheckService, Windows only) is answered
    /// 403 and its request is not processed.
    /// </summary>
    private static bool IsClientSessionValid(HttpContext context)
    {
        if (context.RequestServices.GetRequiredService<IClientSessionCheckService>().CheckClientSession(context.Connection))
        {
            return true;
        }
        context.Response.StatusCode = StatusCodes.Status403Forbidden;
        return false;
    }

    private sealed class SocketHandler(WebSocket socket, CancellationToken cancellationToken) : IWebSocketHandler
    {
        public async Task SendMessage(Stream message)
        {
            var buffer = new MemoryStream();
            await message.CopyToAsync(buffer, cancellationToken);
            await socket.SendAsync(buffer.ToArray(), WebSocketMessageType.Text, true, cancellationToken);
        }

        /// <summary>The next whole message; null when the client closed the socket.</summary>
        public async Task<Stream> ReceiveMessage()
        {
            var message = new MemoryStream();
            var buffer = new byte[8192];
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(buffer, cancellationToken);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    return null;
                }
                message.Write(buffer, 0, result.Count);
            } while (!result.EndOfMessage);
            message.Position = 0;
            return message;
        }
    }
}
