/*
 * Exception type carrying only a message, which is passed unchanged to Exception.
 */
using System;

namespace Helpers.Interfaces.Exceptions
{
    public class FailedToFindEmptyPortException : Exception
    {
        public FailedToFindEmptyPortException(string message)
            : base(message)
        {
        }
    }
}
