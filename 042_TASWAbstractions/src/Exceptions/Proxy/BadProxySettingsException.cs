using System;

namespace TA.SW.Abstractions.Exceptions.Proxy;

/// <summary>
/// Возникает, когда настройки прокси пользователя не работают
/// </summary>
public class BadProxySettingsException : Exception
{
    /// <inheritdoc />
    public BadProxySettingsException(string message) : base(message)
    {
    }
    
    /// <inheritdoc />
    public BadProxySettingsException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
