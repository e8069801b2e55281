/*
 * An exception for a rejected directory, with an optional inner exception that keeps the
 * underlying cause.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.AutoImport
{
    public class BadDirectoryException : Exception
    {
        public BadDirectoryException(string message) : base(message)
        {
        }

        public BadDirectoryException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
