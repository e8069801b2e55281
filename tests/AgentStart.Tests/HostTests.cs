using System.Net;
using Microsoft.Extensions.DependencyInjection;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Icon;
using Transport.Interfaces;

namespace AgentStart.Tests;

public class HostTests
{
    private sealed class Icon : INotifyIcon
    {
        public IServiceProvider Provider;
        public void AppendModeInfo(bool isTerminal, string masterVersion) { }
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

            Assert.Same(icon, icon.Provider.GetRequiredService<ITrayAccessor>());
            Assert.IsType<TA.Ui.Window.Token.PasswordUiHandler>(icon.Provider.GetRequiredService<IPasswordHandler>());
            Assert.NotNull(icon.Provider.GetRequiredService<ITrayActions>());
        }
        finally
        {
            await server.Server!.StopAsync();
        }
    }
}
