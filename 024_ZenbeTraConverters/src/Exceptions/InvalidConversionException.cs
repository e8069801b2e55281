using System;

namespace ZenbeTra.Converters.Exceptions
{
    /// <summary>
    /// Thrown by a converter that got a value it cannot convert; names the type it expects.
    /// </summary>
    public class InvalidConversionException : Exception
    {
        public InvalidConversionException(Type expectedType)
            : base($"The value cannot be converted; expected {expectedType.Name}.")
        {
        }
    }
}
