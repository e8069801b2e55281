using System.Net.WebSockets;
using System.Text;

namespace LandeRix.HelperClasses;

/// <summary>
/// The pages' /ws/session sockets; Broadcast sends one text message (filter changes, export
/// progress) to every open socket.
/// </summary>
public static class SessionWebSocketHandler
{
    private static readonly List<WebSocket> _clients = new List<WebSocket>();

    public static async Task HandleWebSocket(WebSocket webSocket)
    {
        lock (_clients) _clients.Add(webSocket);
        try
        {
            var buffer = new byte[1024];
            // Pings from the pages are read and dropped; only close matters.
            while (webSocket.State == WebSocketState.Open)
            {
                var result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closing", CancellationToken.None);
                    break;
                }
            }
        }
        catch (WebSocketException) { }
        finally
        {
            lock (_clients) _clients.Remove(webSocket);
            webSocket.Dispose();
        }
    }

    public static void Broadcast(string message)
    {
        List<WebSocket> clients;
        lock (_clients) clients = _clients.Where(c => c.State == WebSocketState.Open).ToList();
        var bytes = new ArraySegment<byte>(Encoding.UTF8.GetBytes(message));
        foreach (var client in clients)
        {
            // Sends on one socket must not overlap, so each waits for the one before.
            lock (client)
            {
                try { client.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None).Wait(1000); }
                catch (Exception) { }
            }
        }
    }
}
