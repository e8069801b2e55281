/*
 * Passes a message and optional inner exception to ZenbeTraException; UserFriendlyMessage reads
 * the key CallazoAccount.SynchError from the localizer again on every access rather than caching
 * it.
 */
using System;
using ZenbeTra.Core;

namespace ZenbeTra.Services.User.Exceptions;

public class UserDataSynchronizationException : ZenbeTraException
{
    public UserDataSynchronizationException(string message)
        : base(message)
    {
    }

    public UserDataSynchronizationException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    public override string UserFriendlyMessage => ZenbeTra.Localization.Localizer.Instance["CallazoAccount.SynchError"];
}
