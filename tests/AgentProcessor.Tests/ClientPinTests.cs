using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging.Abstractions;
using Processor.Interfaces.Exceptions;
using Processor.Support;
using Telbenix.Optimization;
using Telbenix.Optimization.JsonToStreamOperations;
using Transport.Interfaces.WebSocketHandling;

namespace AgentProcessor.Tests;

/// <summary>The token PIN asked of the client over its web socket.</summary>
public class ClientPinTests
{
    private sealed class Socket(string reply) : IWebSocketHandler
    {
        public List<string> Sent { get; } = new();

        public Task SendMessage(Stream message)
        {
            Sent.Add(new StreamReader(message).ReadToEnd());
            return Task.CompletedTask;
        }

        public Task<Stream> ReceiveMessage() => Task.FromResult<Stream>(new MemoryStream(Encoding.UTF8.GetBytes(reply)));
    }

    private static ClientPasswordHandler Handler(Socket socket)
    {
        var config = new Config();
        var handler = new ClientPasswordHandler(NullLogger<ClientPasswordHandler>.Instance,
            new JsonToStreamOperationsManual(config, new StreamHandler(config)));
        handler.AddHandler(socket);
        return handler;
    }

    [Fact]
    public void ThePromptGoesToTheClientAndItsPinComesBack()
    {
        var socket = new Socket("{\"pinResponse\":\"1234\",\"userCancelled\":false}");

        var result = Handler(socket).TryGetPasswordFromUser("Rutoken", 16, 2, 10, true);

        Assert.True(result.SuccessButtonClick);
        Assert.Equal("1234", result.ResultPassword);
        var prompt = JsonDocument.Parse(Assert.Single(socket.Sent)).RootElement;
        Assert.Equal(2, prompt.GetProperty("inputTryLeft").GetInt32());
        Assert.True(prompt.GetProperty("wrongLastInput").GetBoolean());
    }

    [Fact]
    public void ACancelOnTheClientIsAcknowledgedAndEndsTheInput()
    {
        var socket = new Socket("{\"pinResponse\":null,\"userCancelled\":true}");

        Assert.Throws<PasswordProcessingException>(() => Handler(socket).TryGetPasswordFromUser("JaCarta", 8, 3, 10, false));
        Assert.Equal(2, socket.Sent.Count);
        Assert.Contains("response", socket.Sent[1]);
    }
}
