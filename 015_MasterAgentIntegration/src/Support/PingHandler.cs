/*
 * Treats the master agent as present when the default HTTP and HTTPS ports are not reported as
 * available.
 */
using TA.Constants.Ports;
using Helpers.SystemInfo;

namespace MasterAgentIntegration.Support
{
    public class PingHandler
    {
        public static bool IsMasterAgentExist()
        {
            return !TcpPortHelper.CheckPortIsAvailable(TerminalDefaultPorts.DefaultHttpPort,
                TerminalDefaultPorts.DefaultHttpsPort);
        }
    }
}
