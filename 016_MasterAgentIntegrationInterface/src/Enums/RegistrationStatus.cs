/*
 * Enumerates the outcomes a registration attempt can report, from success to timeout or failure.
 */
namespace MasterAgentIntegration.Interface.Enums
{
    public enum RegistrationStatus
    {
        HasNotMasterInAddress,
        Success,
        NeedUpdate,
        PortEnds,
        ServerTimeout,
        Fail
    }
}
