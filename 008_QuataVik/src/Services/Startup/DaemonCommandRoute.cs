/*
 * Commands the daemon can route; Unknown is 0, which is the default for an unset route.
 */
namespace QuataVik.Services.Startup;

internal enum DaemonCommandRoute
{
    Unknown,
    AgentSetup,
    GetCurrentConfiguration,
    EreceptNew,
    Epoukaz,
    GetPairingPreview,
    GetWatcherStatus,
    ProbeFile,
    RunDryRun
}
