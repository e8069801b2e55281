/*
 * Where an activation came from: startup, a protocol link, the tray, or forwarded arguments.
 */
namespace QuataVik.Services.Startup;

public enum ActivationSource
{
    Startup,
    Protocol,
    Tray,
    ForwardedArgs
}
