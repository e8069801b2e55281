/*
 * Its only constructor takes both a message and an inner exception argument.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.AutoSign
{
    public class SignException : Exception
    {
        public SignException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
