/*
 * Exception type that adds no members of its own; its three constructors pass nothing, a message,
 * or a message and inner cause to Exception.
 */
using System;

namespace TA.Ui.Interfaces.Exceptions
{
    public class FailedToUpdateAgentException : Exception
    {
        public FailedToUpdateAgentException()
        {
            
        }
        public FailedToUpdateAgentException(string message) : base(message)
        {
            
        }
        public FailedToUpdateAgentException(string message, Exception innerException) : base(message, innerException)
        {
            
        }
    }
}
