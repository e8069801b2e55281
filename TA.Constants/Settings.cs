using System;
using System.Collections.Generic;
using Helpers.SystemInfo;

namespace TA.Constants
{
    /// <summary>
    /// Reads the values the constants take from the environment, so that a machine can set them.
    /// </summary>
    internal static class Settings
    {
        private static readonly HashSet<int> GivenPorts = new HashSet<int>();

        internal static string Text(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>
        /// The port set in the variable, else a port free on loopback when first asked and not
        /// handed out here before, so that two unset ports never meet.
        /// </summary>
        internal static int Port(string name)
        {
            if (int.TryParse(Environment.GetEnvironmentVariable(name), out int port))
            {
                return port;
            }
            lock (GivenPorts)
            {
                do
                {
                    port = TcpPortHelper.GetRandomPortNumber();
                } while (!GivenPorts.Add(port));
                return port;
            }
        }
    }
}
