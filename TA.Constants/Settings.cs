using System;
using Helpers.SystemInfo;

namespace TA.Constants
{
    /// <summary>
    /// Reads the values the constants take from the environment, so that a machine can set them.
    /// </summary>
    internal static class Settings
    {
        internal static string Text(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        /// <summary>
        /// The port set in the variable, else a port free on loopback when first asked.
        /// </summary>
        internal static int Port(string name)
        {
            return int.TryParse(Environment.GetEnvironmentVariable(name), out int port) ? port : TcpPortHelper.GetRandomPortNumber();
        }
    }
}
