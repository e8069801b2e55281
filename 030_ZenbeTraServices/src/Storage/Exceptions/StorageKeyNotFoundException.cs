using System;

namespace ZenbeTra.Services.Storage.Exceptions;

/// <summary>
/// The storage key was not found in the underlying storage system.
/// </summary>
public class StorageKeyNotFoundException : Exception
{
    /// <summary>
    /// Gets name of the key which was not found.
    /// </summary>
    public string KeyName { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="StorageKeyNotFoundException"/> class.
    /// </summary>
    /// <param name="keyName">Name of the key.</param>
    /// <param name="ex">The <see cref="Exception"/> that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
    public StorageKeyNotFoundException(string keyName, Exception ex = null)
        : base($"Key '{keyName}' was not found.", ex)
    {
        // The key name is kept apart from the message so callers can act on it without parsing the
        // text.
        KeyName = keyName;
    }
}
