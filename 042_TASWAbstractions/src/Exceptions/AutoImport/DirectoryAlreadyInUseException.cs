/*
 * An exception for a directory already taken; the two-argument constructor keeps the underlying
 * failure as InnerException.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.AutoImport
{
    public class DirectoryAlreadyInUseException : Exception
    {
        public DirectoryAlreadyInUseException(string message) : base(message)
        {
        }

        public DirectoryAlreadyInUseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
