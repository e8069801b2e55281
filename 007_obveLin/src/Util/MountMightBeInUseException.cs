/*
 * Carries a message and an optional recovery option for a mount that may still be in use. The
 * recovery option pairs a callable action with a display title.
 */
using System;

namespace obveLin.Util;

public readonly struct RecoveryOption
{
    public RecoveryOption(Action action, string title)
    {
        Action = action;
        Title = title;
    }

    public Action Action { get; }
    public string Title { get; }
}

public class MountMightBeInUseException(string message, RecoveryOption? recoveryOption = null)
    : Exception(message)
{
    /// <summary>
    /// This is null when no recovery option is offered.
    /// </summary>
    public RecoveryOption? RecoveryOption { get; } = recoveryOption;
}
