using System;

namespace TA.SW.Abstractions.Exceptions.Proxy;

/// <summary>
/// Возникает, когда прокси требует аутентификацию
/// </summary>
public class ProxyAuthenticationRequiredException : Exception
{
    /// <inheritdoc />
    public ProxyAuthenticationRequiredException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
