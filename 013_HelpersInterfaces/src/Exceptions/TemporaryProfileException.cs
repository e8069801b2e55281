/*
 * Exception with message-only and message-plus-inner constructors, also exposing an exit code.
 */
using System;

namespace Helpers.Interfaces.Exceptions
{
    public class TemporaryProfileException : Exception
    {
        public TemporaryProfileException(string message)
            : base(message)
        {
        }

        public TemporaryProfileException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Fixed for every instance, since no constructor sets or changes it.
        /// </summary>
        public int ExitCode => -2146893788;
    }
}
