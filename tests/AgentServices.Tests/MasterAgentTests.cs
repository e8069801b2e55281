using System.Diagnostics;
using BelsaNia.Interfaces.SystemInfo;
using Helpers.SystemInfo;
using MasterAgentIntegration;
using MasterAgentIntegration.Interface.Enums;
using MasterAgentIntegration.Interface.Models;
using MasterAgentIntegration.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Stubs.MasterAgent;
using TA.Constants.Ports;
using Updater.Interfaces;

namespace AgentServices.Tests;

public class MasterAgentTests
{
    private static readonly int SessionId = Process.GetCurrentProcess().SessionId;

    [Fact]
    public async Task Registration_gives_ports_and_version_409_asks_for_update_404_is_server_timeout()
    {
        await using var master = await MasterAgentServer.StartAsync(TcpPortHelper.GetRandomPortNumber());
        var probe = new PingData { Host = "127.0.0.1", Port = master.Port, Protocol = ProtocolType.Http, UseProxy = false };

        await probe.TryPing(CancellationToken.None);
        Assert.True(probe.SuccessPing);

        var registered = await probe.InitAgentOnMaster();
        Assert.Equal(RegistrationStatus.Success, registered.Status);
        Assert.Equal(master.Version, registered.MasterAgentVersion);
        Assert.Equal(master.Sessions[SessionId].HttpsPort, registered.Ports.ActualHttpsPort);
        Assert.Equal(master.Sessions[SessionId].WebSocketPort, registered.Ports.ActualWssPort);

        master.MinProtocolVersion = 99;
        var tooOld = await probe.InitAgentOnMaster();
        Assert.Equal(RegistrationStatus.NeedUpdate, tooOld.Status);
        Assert.True(IsUpdateEnabled.IsUpdateEnable);

        master.MinProtocolVersion = 1;
        master.Sessions.Clear();
        master.MaxSessions = 0;
        Assert.Equal(RegistrationStatus.ServerTimeout, (await probe.InitAgentOnMaster()).Status);
    }

    [Fact]
    public async Task Ping_reports_ports_shows_master_in_tray_and_409_signals_the_updater()
    {
        await using var master = await MasterAgentServer.StartAsync(TcpPortHelper.GetRandomPortNumber());
        TerminalDefaultPorts.DefaultHttpPort = master.Port;
        // The master counts as present while either default port listens: keep the https one free.
        TerminalDefaultPorts.DefaultHttpsPort = TcpPortHelper.GetRandomPortNumber();
        Entrypoints.MasterAgentMainAddress = $"http://127.0.0.1:{master.Port}";
        Entrypoints.UseProxy = false;

        var tray = new FakeTray();
        var updater = new FakeUpdaterManager();
        var ports = new AgentPortsForUsing(TcpPortHelper.GetRandomPortNumber(), TcpPortHelper.GetRandomPortNumber(), TcpPortHelper.GetRandomPortNumber());
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["MasterAgentIntegrationConfiguration:MaxConnectionAttempts"] = "100"
        }).Build();
        var provider = new ServiceCollection().AddSingleton<IUpdaterManager>(updater).BuildServiceProvider();
        var operation = new MasterAgentOperation(NullLogger<MasterAgentOperation>.Instance,
            new MasterAgentIntegrationConfiguration(config), ports, new FakeCommonInfo("3.2.7.1"), tray, new FakeUi(), provider);

        await operation.PingMaster();
        Assert.Empty(tray.Modes);

        await operation.AgentInitialized();
        await operation.PingMaster();
        Assert.Equal((true, master.Version), tray.Modes.Last());
        Assert.Equal(ports.ActualHttpPort, master.Sessions[SessionId].HttpPort);
        Assert.Equal(master.InstallPath, await operation.GetInstallPath());
        Assert.Contains("Endpoints", await operation.GetEndpoints());

        master.MinProtocolVersion = 99;
        await operation.PingMaster();
        Assert.Equal(1, updater.Signals);

        await operation.DeleteAgentFromMaster();
        Assert.False(master.Sessions.ContainsKey(SessionId));

        await master.DisposeAsync();
        await operation.PingMaster();
        Assert.Equal((false, string.Empty), tray.Modes.Last());
    }

    [Fact]
    public void Agent_shows_the_error_window_and_exits_after_the_configured_failed_pings()
    {
        var run = Process.Start(new ProcessStartInfo("dotnet", $"\"{typeof(Program).Assembly.Location}\" master-gone") { RedirectStandardOutput = true })!;
        string output = run.StandardOutput.ReadToEnd();
        run.WaitForExit();

        Assert.Equal(255, run.ExitCode);
        // AgentInitialized fails first, so the third failure is the second ping.
        Assert.Equal(new[] { "ping 1, windows 0", "master agent unavailable window" },
            output.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    }
}
