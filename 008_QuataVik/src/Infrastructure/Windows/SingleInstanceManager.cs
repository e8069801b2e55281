using System.IO.Pipes;
using System.Security.Principal;
using Microsoft.Win32;

namespace QuataVik.Infrastructure.Windows;

/// <summary>
/// Wire-level constants for the single-instance pipe channel.
/// </summary>
internal static class InstanceChannel
{
    /// <summary>Normal launch: forward argv to the primary and request window reveal.</summary>
    internal const string ArgsCommand = "ARGS";

    /// <summary>Lightweight diagnostic ping; does not reveal the window.</summary>
    internal const string PingCommand = "PING";

    /// <summary>Shutdown request.</summary>
    internal const string QuitCommand = "QUIT";

    /// <summary>
    /// One reply per command: ARGS gets ACK, PING gets PONG, QUIT gets BYE.
    /// </summary>
    internal const string AckReply = "ACK";
    internal const string PongReply = "PONG";
    internal const string ByeReply = "BYE";

    /// <summary>
    /// A reply that does not belong to any of the three command replies above.
    /// </summary>
    internal const string AliveReply = "ALIVE";
}

/// <summary>
/// Busy means an instance probably exists but could not be contacted at that moment.
/// </summary>
public enum InstanceProbe
{
    /// <summary>Pipe answered with PONG — a live instance accepted the ping.</summary>
    Reached,

    /// <summary>Pipe refused the connection because another caller currently holds it.</summary>
    Busy,

    /// <summary>Pipe did not exist or the attempt failed with a non-busy error.</summary>
    Unreachable,

    /// <summary>An instance is there but gave no answer in time.</summary>
    Unresponsive,
}

public enum SingleInstanceOutcome
{
    /// <summary>We own the pipe; startup should continue.</summary>
    Primary,

    /// <summary>The user attempted to launch a second instance; the primary has been signaled.</summary>
    ForwardedToPrimary,

    /// <summary>
    /// We could not own the pipe and every forward attempt timed out — the primary is
    /// presumably stuck. Startup should continue; the caller decides whether to proceed.
    /// </summary>
    PrimaryUnresponsive,

    /// <summary>Feature disabled (non-Windows platform or transient IO failure); behave as before.</summary>
    DisabledForPlatform,
}
