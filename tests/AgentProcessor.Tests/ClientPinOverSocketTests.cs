using System.Net.WebSockets;
using System.Text.Json;
using CryptoProvider.StandIn;
using TA.Ui.Interfaces.Icon;

namespace AgentProcessor.Tests;

/// <summary>
/// A client of the running agent that takes over the token PIN input: while its request on the token runs,
/// the agent asks it for the PIN over the same web socket (a wrong one again; a cancel is acknowledged and the
/// request answers an error). (The provider stand-in is process-wide, so the
/// classes that use it run one after the other.)
/// </summary>
[Collection("Crypto provider")]
public class ClientPinOverSocketTests
{
    private sealed class Icon : INotifyIcon
    {
        public void AppendModeInfo(bool isTerminal, string masterVersion) { }
        public void TurnOnTrayIcon() { }
        public void TurnOffTrayIcon() { }
        public void Remove() { }
        public void UpdateToolTip(string text) { }
        public void InitServiceCollection(IServiceProvider serviceProvider) { }
    }

    [Fact]
    public async Task TheTokenPin_IsAskedOfTheClientOverItsSocket_AWrongOneAgain_ACancelEndsTheRequest()
    {
        Environment.SetEnvironmentVariable("TXCRYPTO_STANDIN_HOME", Directory.CreateTempSubdirectory("client-pin").FullName);
        var agent = new TA.Ui.Platform.Unix.ServiceAgentInitialization(new Icon());
        await agent.TryStartServerAgent("--AgentPorts:HttpPort=19450", "--AgentPorts:HttpsPort=19451", "--AgentPorts:WssPort=19452");
        CryptoProviderStandIn.TokenPin = "1234";
        try
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));
            using var socket = new ClientWebSocket();
            await socket.ConnectAsync(new Uri("ws://127.0.0.1:19450/"), timeout.Token);
            async Task<JsonElement> Send(object message)
            {
                await socket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(message), WebSocketMessageType.Text, true, timeout.Token);
                return await Receive();
            }
            async Task<JsonElement> Receive()
            {
                var received = new MemoryStream();
                var buffer = new byte[8192];
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(buffer, timeout.Token);
                    received.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);
                return JsonDocument.Parse(received.ToArray()).RootElement.Clone();
            }

            var request = new
            {
                MethodName = "CreateCertificateRequest", dn = "2.5.4.3=Pin Holder,2.5.4.4=Ivanov", localProvider = 80,
                eku = "1.3.6.1.5.5.7.3.2", altNames = Array.Empty<object>(), tokenInfo = new { slotId = 0, tokenType = 1 }
            };

            var support = await Send(new { MethodName = "ClientSidePinInputSupport", clientPinInputSupported = true });
            var prompt = await Send(request);
            var again = await Send(new { pinResponse = "0000", userCancelled = false });
            var answer = await Send(new { pinResponse = "1234", userCancelled = false });
            await Send(request);
            var cancelled = await Send(new { pinResponse = (string)null, userCancelled = true });
            var refused = await Receive();
            await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, timeout.Token);

            Assert.Equal("OK", support.GetProperty("textResponse").GetString());
            Assert.False(prompt.GetProperty("wrongLastInput").GetBoolean(), prompt.ToString());
            Assert.True(again.GetProperty("wrongLastInput").GetBoolean());
            Assert.Equal(prompt.GetProperty("inputTryLeft").GetInt32() - 1, again.GetProperty("inputTryLeft").GetInt32());
            Assert.True(answer.TryGetProperty("bdRequest", out _), answer.ToString());
            Assert.Equal("Пользователь отменил операцию.", cancelled.GetProperty("response").GetString());
            Assert.True(refused.TryGetProperty("error", out _), refused.ToString());
        }
        finally
        {
            CryptoProviderStandIn.TokenPin = null;
            await agent.Server!.StopAsync();
        }
    }
}
