/*
 * Exception type whose only constructor requires both a message and the inner exception that
 * caused it.
 */
using System;

namespace TA.Ui.Interfaces.Exceptions
{
    public class UnavailableDirectorySelectionException : Exception
    {
        public UnavailableDirectorySelectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
