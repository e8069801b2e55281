/*
 * Application lifecycle states, from booting through ready and busy to shutting down, plus
 * degraded and faulted.
 */
namespace QuataVik.Services.Startup;

public enum AppLifecycleState
{
    Booting,
    Initializing,
    Ready,
    Busy,
    Degraded,
    ShuttingDown,
    Faulted
}
