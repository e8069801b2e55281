using System;

namespace ZenbeTra.Services.Storage.Exceptions;

/// <summary>
/// An exception that is thrown when the stored value cannot be converted to the required type.
/// </summary>
public class InvalidFormatException : Exception
{
    /// <summary>
    /// Gets the stored value which failed to be converted.
    /// </summary>
    public string StoredValue { get; private set; }

    /// <summary>
    /// Gets the expected type when converting the value.
    /// </summary>
    public Type ExpectedType { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="InvalidFormatException"/> class.
    /// </summary>
    /// <param name="expectedType">The expected type.</param>
    /// <param name="storedValue">The stored value.</param>
    /// <param name="innerException">The exception that is the cause of the current exception.</param>
    public InvalidFormatException(Type expectedType, string storedValue, Exception innerException = null)
        : base($"The stored data could not be converted to the type [{expectedType.FullName}].\nData: {storedValue}", innerException)
    {
        // Both values are kept so a handler can report the raw text and the target type without
        // parsing the message.
        this.StoredValue = storedValue;
        this.ExpectedType = expectedType;
    }
}
