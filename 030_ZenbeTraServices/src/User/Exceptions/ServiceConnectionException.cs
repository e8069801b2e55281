/*
 * Passes a message and optional inner exception to ZenbeTraException, and overrides
 * UserFriendlyMessage with localized text looked up under the key CallazoAccount.ConnectionError.
 */
using System;
using ZenbeTra.Core;

namespace ZenbeTra.Services.User.Exceptions;

public class ServiceConnectionException : ZenbeTraException
{
    public ServiceConnectionException(string message)
        : base(message)
    {
    }

    public ServiceConnectionException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    public override string UserFriendlyMessage => ZenbeTra.Localization.Localizer.Instance["CallazoAccount.ConnectionError"];
}
