/*
 * An exception handlers catch by its type, with a message and an optional inner exception.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.AutoImport
{
    public class WrongOrgException : Exception
    {
        public WrongOrgException(string message) : base(message)
        {
        }

        public WrongOrgException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
