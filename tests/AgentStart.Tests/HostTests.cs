using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using MasterAgentIntegration.Interface;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Stubs.MasterAgent;
using TA.Constants.Ports;
using TA.Services.Interfaces.Http;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Icon;
using Transport.Interfaces;

namespace AgentStart.Tests;

public class HostTests
{
    internal sealed class Icon : INotifyIcon
    {
        public IServiceProvider Provider;
        public List<(bool IsTerminal, string Version)> Modes { get; } = new();
        public void AppendModeInfo(bool isTerminal, string masterVersion) => Modes.Add((isTerminal, masterVersion));
        public void TurnOnTrayIcon() { }
        public void TurnOffTrayIcon() { }
        public void Remove() { }
        public void UpdateToolTip(string text) { }
        public void InitServiceCollection(IServiceProvider serviceProvider) => Provider = serviceProvider;
    }

    [Fact]
    public async Task Server_answers_on_its_loopback_port_and_hands_its_services_to_the_tray()
    {
        var icon = new Icon();
        var server = new TA.Ui.Platform.Unix.ServiceAgentInitialization(icon);

        await server.TryStartServerAgent();
        try
        {
            Assert.NotNull(server.Server);
            using var client = new HttpClient();
            HttpResponseMessage response = await client.GetAsync($"http://127.0.0.1:{server.Ports!.ActualHttpPort}/");
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            // The modules' controllers (043) are served by the same host.
            response = await client.GetAsync($"http://127.0.0.1:{server.Ports!.ActualHttpPort}/api/v1/system/software/cryptoprovider/version");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);

            Assert.Same(icon, icon.Provider.GetRequiredService<ITrayAccessor>());
            Assert.IsType<TA.Ui.Window.Token.PasswordUiHandler>(icon.Provider.GetRequiredService<IPasswordHandler>());
            Assert.NotNull(icon.Provider.GetRequiredService<ITrayActions>());
        }
        finally
        {
            await server.Server!.StopAsync();
        }
    }

    [Fact]
    public async Task A_client_request_over_http_or_web_socket_is_answered_by_the_processor()
    {
        var server = new TA.Ui.Platform.Unix.ServiceAgentInitialization(new Icon());

        await server.TryStartServerAgent();
        try
        {
            using var client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{server.Ports!.ActualHttpPort}/") };
            async Task<JsonElement> Post(object request)
            {
                HttpResponseMessage response = await client.PostAsJsonAsync("", request);
                return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.Clone();
            }
            var content = Convert.ToBase64String(Encoding.UTF8.GetBytes("012345678901234567890123456789012345678901234567890123456789012"));

            var version = await Post(new { MethodName = "GetVersion" });
            var hash = await Post(new { MethodName = "MrCalcHash", content });
            var unknown = await Post(new { MethodName = "NoSuchMethod" });

            Assert.Equal(TA.Services.AgentActualVersion.Version, version.GetProperty("version").GetString());
            Assert.Equal("9D151EEFD8590B89DAA6BA6CB74AF9275DD051026BB149A452FD84E5E57B5500",
                Convert.ToHexString(Convert.FromBase64String(hash.GetProperty("hash_content").GetString()!)));
            Assert.Equal("Processor.Interfaces.Exceptions.MethodHandlerNotFoundException", unknown.GetProperty("category").GetString());

            using var socket = new System.Net.WebSockets.ClientWebSocket();
            await socket.ConnectAsync(new Uri($"ws://127.0.0.1:{server.Ports.ActualHttpPort}/"), CancellationToken.None);
            await socket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(new { MethodName = "GetVersion" }),
                System.Net.WebSockets.WebSocketMessageType.Text, true, CancellationToken.None);
            var buffer = new byte[4096];
            var received = await socket.ReceiveAsync(buffer, CancellationToken.None);
            Assert.Equal(TA.Services.AgentActualVersion.Version,
                JsonDocument.Parse(buffer.AsMemory(0, received.Count)).RootElement.GetProperty("version").GetString());

            // A hash begun by one message is continued by the next ones on the same socket.
            async Task<JsonElement> Send(object request)
            {
                await socket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(request),
                    System.Net.WebSockets.WebSocketMessageType.Text, true, CancellationToken.None);
                var answer = await socket.ReceiveAsync(buffer, CancellationToken.None);
                return JsonDocument.Parse(buffer.AsMemory(0, answer.Count)).RootElement.Clone();
            }
            var key = (await Send(new { MethodName = "GetHashObjectByHash", hashAlgorithm = "ProvGost2012256" })).GetProperty("hashObjectKey").GetString();
            Assert.True((await Send(new { MethodName = "HashData", hashObjectKey = key, data = content })).GetProperty("result").GetBoolean());
            Assert.Equal(hash.GetProperty("hash_content").GetString(),
                (await Send(new { MethodName = "GetHash", hashObjectKey = key })).GetProperty("hash").GetString());
        }
        finally
        {
            await server.Server!.StopAsync();
        }
    }

    private sealed class OtherSession : IClientSessionCheckService
    {
        public bool CheckClientSession(ConnectionInfo connection) => false;
    }

    [Fact]
    public async Task A_client_of_another_session_is_refused_over_http_and_web_socket()
    {
        var server = new TA.Ui.Platform.Unix.ServiceAgentInitialization(new Icon());
        server.InitializeServices += services => services.AddSingleton<IClientSessionCheckService, OtherSession>();

        await server.TryStartServerAgent();
        try
        {
            using var client = new HttpClient();
            HttpResponseMessage response = await client.PostAsJsonAsync($"http://127.0.0.1:{server.Ports!.ActualHttpPort}/", new { MethodName = "GetVersion" });
            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            Assert.Equal(0, response.Content.Headers.ContentLength);

            using var socket = new ClientWebSocket();
            await Assert.ThrowsAsync<WebSocketException>(() => socket.ConnectAsync(new Uri($"ws://127.0.0.1:{server.Ports.ActualHttpPort}/"), CancellationToken.None));
        }
        finally
        {
            await server.Server!.StopAsync();
        }
    }

    /// <summary>
    /// The master's default address is HTTPS on its default port; on Linux the agent does not register
    /// (only Windows does), but it tells the master it is up, and its pings then reach it.
    /// </summary>
    [Fact]
    public async Task Started_agent_tells_the_master_it_is_up_and_then_pings_it()
    {
        int sessionId = Process.GetCurrentProcess().SessionId;
        await using var master = await MasterAgentServer.StartAsync(Helpers.SystemInfo.TcpPortHelper.GetRandomPortNumber(), TerminalDefaultPorts.DefaultHttpsPort);
        var icon = new Icon();
        var server = new TA.Ui.Platform.Unix.ServiceAgentInitialization(icon);

        await server.TryStartServerAgent();
        try
        {
            Assert.Contains($"POST /initialized/{sessionId}", master.Requests);
            await server.Server!.Services.GetRequiredService<IMasterAgentOperation>().PingMaster();
            Assert.Equal(server.Ports!.ActualHttpPort, master.Sessions[sessionId].HttpPort);
            Assert.Equal((true, master.Version), icon.Modes.Last());
        }
        finally
        {
            await server.Server!.StopAsync();
        }
    }
}
