using MasterAgentIntegration;
using MasterAgentIntegration.Interface.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace AgentServices.Tests;

/// <summary>
/// Run as a program, does what a test can only watch from outside the test process (see
/// AgentJobsTests and MasterAgentTests): prints the version the agent reads from its command line,
/// or, with "master-gone", pings an absent master until the agent gives up.
/// </summary>
public static class Program
{
    public static async Task Main(string[] args)
    {
        if (args.Contains("master-gone"))
        {
            TA.Constants.Ports.TerminalDefaultPorts.DefaultHttpPort = Helpers.SystemInfo.TcpPortHelper.GetRandomPortNumber();
            TA.Constants.Ports.TerminalDefaultPorts.DefaultHttpsPort = Helpers.SystemInfo.TcpPortHelper.GetRandomPortNumber();
            var ui = new FakeUi();
            var operation = new MasterAgentOperation(NullLogger<MasterAgentOperation>.Instance,
                new MasterAgentIntegrationConfiguration(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
                {
                    ["MasterAgentIntegrationConfiguration:MaxConnectionAttempts"] = "3"
                }).Build()),
                new AgentPortsForUsing(0, 0, 0), new FakeCommonInfo("3.2.7.1"), new FakeTray(), ui, new ServiceCollection().BuildServiceProvider());
            await operation.AgentInitialized();
            for (int i = 1; i <= 5; i++)
            {
                await operation.PingMaster();
                Console.WriteLine($"ping {i}, windows {ui.UnavailableWindows}");
            }
            return;
        }
        Console.WriteLine($"{TA.Services.AgentActualVersion.Version} {TA.Services.AgentActualVersion.ProtocolVersion}");
    }
}
