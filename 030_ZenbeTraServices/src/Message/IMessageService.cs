namespace ZenbeTra.Services.Message;

/// <summary>
/// Named messages between parts of the app: receivers register for a name, Send reaches them all.
/// </summary>
public interface IMessageService
{
    void Register(IMessageReceiver receiver, string message);

    void Unregister(IMessageReceiver receiver, string message);

    /// <summary>False when no receiver is registered for the message.</summary>
    bool Send(string message, params object[] parameters);
}

public interface IMessageReceiver
{
    void OnMessageReceived(string message, params object[] parameters);
}
