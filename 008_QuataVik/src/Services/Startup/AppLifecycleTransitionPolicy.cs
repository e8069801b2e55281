/*
 * Decides which moves between application lifecycle states are permitted. The check is pure and
 * keeps no state, so callers can consult it before any state change.
 */
#nullable enable
namespace QuataVik.Services.Startup
{
  internal static class AppLifecycleTransitionPolicy
  {
    internal static bool IsAllowed(
      AppLifecycleState from,
      AppLifecycleState to)
    {
      // Staying in the same state counts as allowed for every state, including ShuttingDown, so
      // repeated reports of the current state are never rejected.
      if (from == to)
        return true;

      // Booting cannot go straight to Ready; it has to pass through Initializing. ShuttingDown is
      // terminal. Faulted can only recover through Initializing or shut down, so Faulted to Ready
      // returns false. A state not listed here falls to the default arm and is refused.
      return from switch
      {
        AppLifecycleState.Booting => to is AppLifecycleState.Initializing or AppLifecycleState.Faulted or AppLifecycleState.ShuttingDown,
        AppLifecycleState.Initializing => to is
          AppLifecycleState.Ready
          or AppLifecycleState.Degraded
          or AppLifecycleState.Faulted
          or AppLifecycleState.ShuttingDown,
        AppLifecycleState.Ready => to is
          AppLifecycleState.Initializing
          or AppLifecycleState.Busy
          or AppLifecycleState.ShuttingDown
          or AppLifecycleState.Faulted,
        AppLifecycleState.Busy => to is
          AppLifecycleState.Initializing
          or AppLifecycleState.Ready
          or AppLifecycleState.Degraded
          or AppLifecycleState.Faulted
          or AppLifecycleState.ShuttingDown,
        AppLifecycleState.Degraded => to is
          AppLifecycleState.Initializing
          or AppLifecycleState.Busy
          or AppLifecycleState.ShuttingDown
          or AppLifecycleState.Faulted,
        AppLifecycleState.ShuttingDown => false,
        AppLifecycleState.Faulted => to is
          AppLifecycleState.Initializing or AppLifecycleState.ShuttingDown,
        _ => false
      };
    }
  }
}
