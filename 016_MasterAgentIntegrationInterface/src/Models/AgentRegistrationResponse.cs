/*
 * Models a registration result as a status, the ports the agent should use, and a master version
 * string. AgentPortsForUsing replaces any zero port with a number from
 * TcpPortHelper.GetRandomPortNumber. The parameterless AgentRegistrationResponse pairs
 * HasNotMasterInAddress with the default port set.
 */
using MasterAgentIntegration.Interface.Enums;
using Helpers.SystemInfo;
using TA.Constants.Ports;

namespace MasterAgentIntegration.Interface.Models
{
    public class AgentPortsForUsing : BelsaNia.Interfaces.IAgentPortsForUsing
    {
        public int ActualHttpsPort { get; set; }
        public int ActualHttpPort { get; set; }
        public int ActualWssPort { get; set; }

        /// <summary>
        /// Arguments come in WSS, HTTPS, HTTP order, which differs from the property order, so
        /// callers must match it.
        /// </summary>
        public AgentPortsForUsing(int actualWssPort, int actualHttpsPort, int actualHttpPort)
        {
            // Zero means unspecified. For example, (0, 8443, 0) keeps 8443 for HTTPS and makes
            // separate random draws for WSS and HTTP.
            if (actualHttpPort == 0) actualHttpPort = TcpPortHelper.GetRandomPortNumber();
            if (actualHttpsPort == 0) actualHttpsPort = TcpPortHelper.GetRandomPortNumber();
            if (actualWssPort == 0) actualWssPort = TcpPortHelper.GetRandomPortNumber();

            ActualHttpsPort = actualHttpsPort;
            ActualHttpPort = actualHttpPort;
            ActualWssPort = actualWssPort;

        }

        public static AgentPortsForUsing GetDefaultPorts()
        {
            return new AgentPortsForUsing(DefaultPorts.DefaultWssPort, DefaultPorts.DefaultHttpsPort, DefaultPorts.DefaultHttpPort);
        }

        public static AgentPortsForUsing GetRandomPortsToStart()
        {
            return new AgentPortsForUsing(Helpers.SystemInfo.TcpPortHelper.GetRandomPortNumber(),
                                          Helpers.SystemInfo.TcpPortHelper.GetRandomPortNumber(),
                                          Helpers.SystemInfo.TcpPortHelper.GetRandomPortNumber());
        }

        /// <summary>
        /// True only when all three ports equal their DefaultPorts values, so a single random or
        /// changed port makes it false.
        /// </summary>
        public bool IsAllPortsDefault()
        {
            return
            ActualHttpsPort == DefaultPorts.DefaultHttpsPort &&
            ActualHttpPort == DefaultPorts.DefaultHttpPort &&
            ActualWssPort == DefaultPorts.DefaultWssPort;
        }

        public override string ToString()
        {
            return $"[Актуальные порты: Https - {ActualHttpsPort}, Http - {ActualHttpPort}, Wss - {ActualWssPort}]";
        }
    }

    public class AgentRegistrationResponse
    {
        public RegistrationStatus Status { get; }
        public AgentPortsForUsing Ports { get; }
        public string MasterAgentVersion { get; }

        /// <summary>
        /// Describes the no-master outcome: default ports and an empty version.
        /// </summary>
        public AgentRegistrationResponse()
        {
            Status = RegistrationStatus.HasNotMasterInAddress;
            Ports = AgentPortsForUsing.GetDefaultPorts();
            MasterAgentVersion = string.Empty;
        }

        /// <summary>
        /// The ports object is stored as given, with no null check, and the version becomes an
        /// empty string when omitted.
        /// </summary>
        public AgentRegistrationResponse(RegistrationStatus status, AgentPortsForUsing ports, string masterAgentVersion = "")
        {
            Status = status;
            Ports = ports;
            MasterAgentVersion = masterAgentVersion;
        }
    }
}
