using System.IO;
using System.Threading.Tasks;

namespace Transport.Interfaces.WebSocketHandling
{
    /// <summary>
    /// One open web socket connection, as whole messages in each direction.
    /// </summary>
    public interface IWebSocketHandler
    {
        Task SendMessage(Stream message);

        Task<Stream> ReceiveMessage();
    }
}
