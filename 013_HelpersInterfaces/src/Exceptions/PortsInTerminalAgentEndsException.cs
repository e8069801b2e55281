/*
 * Exception type carrying only a message, which is passed unchanged to Exception.
 */
using System;

namespace Helpers.Interfaces.Exceptions
{
    public class PortsInTerminalAgentEndsException : Exception
    {
        public PortsInTerminalAgentEndsException(string message)
            : base(message)
        {
        }
    }
}
