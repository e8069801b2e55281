/*
 * An exception for an unusable directory path that callers catch by type, optionally wrapping the
 * exception that triggered it.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.AutoImport
{
    public class InvalidDirectoryPathException : Exception
    {
        public InvalidDirectoryPathException(string message) : base(message)
        {
        }

        public InvalidDirectoryPathException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
