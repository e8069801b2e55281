/*
 * An exception that takes only a message; unlike the auto-import exceptions, it accepts no inner
 * exception.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.AutoSign
{
    public class OrgAlreadyExistException : Exception
    {
        public OrgAlreadyExistException(string message) : base(message)
        {
        }
    }
}
