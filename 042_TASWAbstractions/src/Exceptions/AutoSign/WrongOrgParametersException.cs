/*
 * An exception that takes only a message and is identified by its type.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.AutoSign
{
    public class WrongOrgParametersException : Exception
    {
        public WrongOrgParametersException(string message) : base(message)
        {
        }
    }
}
