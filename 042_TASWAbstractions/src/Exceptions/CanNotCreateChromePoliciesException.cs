using System;

namespace TA.SW.Abstractions.Exceptions;

/// <summary>
/// Исключение при невозможности создать файл политик для chrome
/// </summary>
public class CanNotCreateChromePoliciesException : Exception
{
    /// <inheritdoc />
    public CanNotCreateChromePoliciesException(string message) : base(message)
    {
    }
    
    /// <inheritdoc />
    public CanNotCreateChromePoliciesException(string message, Exception internalException) : base(message, internalException)
    {
    }
}
