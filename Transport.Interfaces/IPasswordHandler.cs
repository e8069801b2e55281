using Transport.Interfaces.DTO;
using Transport.Interfaces.Enums;
using Transport.Interfaces.WebSocketHandling;

namespace Transport.Interfaces
{
    /// <summary>
    /// Asks someone for a token PIN: the user in the agent's own window, or the client on the
    /// other end of a web socket. ProcessingType tells the handlers apart.
    /// </summary>
    public interface IPasswordHandler
    {
        ProcessingType ProcessingType { get; }

        ResultOfInputPin TryGetPasswordFromUser(string tokenType, uint pinMaxLength, int inputTryLeft, int maxTryCount, bool wrongLastInput);

        void AddHandler(IWebSocketHandler handler);
    }
}
