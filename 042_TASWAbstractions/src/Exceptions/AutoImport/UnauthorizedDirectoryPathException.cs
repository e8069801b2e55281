/*
 * Handlers tell this apart only by its type; it carries a message and optionally the original
 * exception as InnerException.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.AutoImport
{
    public class UnauthorizedDirectoryPathException : Exception
    {
        public UnauthorizedDirectoryPathException(string message) : base(message)
        {
        }

        public UnauthorizedDirectoryPathException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
