/*
 * Holds the master agent's base address, relative request paths, default ports and proxy flag as
 * process-wide static values. Registration overwrites the address and proxy flag once a master
 * answers, and every HTTP client built later reads them.
 */
using TA.Constants.Ports;

namespace MasterAgentIntegration
{
    public static class Entrypoints
    {
        public static string MasterAgentMainAddress { get; set; } = $"https://localhost:{MasterHttpsPort}";

        public static string MakeAgentRegistration => "/register";

        /// <summary>
        /// Template whose {0} is filled with the current process session id.
        /// </summary>
        public static string Initialized => "initialized/{0}";

        public static string MasterAgentPing => "ping";

        public static string MasterAgentConnections => "admin/connections";

        public static string MasterAgentEndpoints => "admin/endpoints";

        public static string DeleteFromAgentTemplate => "{0}";

        public static string InstallPath => "admin/installPath";

        public static int MasterHttpsPort => TerminalDefaultPorts.DefaultHttpsPort;

        public static int MasterHttpPort => TerminalDefaultPorts.DefaultHttpPort;

        public static bool UseProxy { get; set; } = true;
    }
}
