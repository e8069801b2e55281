/*
 * Defines a base exception for startup failures and a derived one for a missing version file; both
 * only pass a message and inner exception on to Exception, so catching StartupException also
 * catches the derived type.
 */
using System;

namespace BelsaNia.Interfaces.Exceptions.StartException
{
    public class StartupException : Exception
    {
        public StartupException()
        {
        }

        public StartupException(string message) : base(message)
        {
        }

        public StartupException(string message, Exception exception) : base(message, exception)
        {
        }
    }
    
    public class VersionFileNotFoundException : StartupException
    {
        public VersionFileNotFoundException()
        {
        }

        public VersionFileNotFoundException(string message) : base(message)
        {
        }

        public VersionFileNotFoundException(string message, Exception exception) : base(message, exception)
        {
        }
    }
}
