/*
 * Reboot reasons with fixed numeric values, passed to ISystemService reboot and scheduling calls.
 */
namespace TA.SW.Abstractions.Enums.System
{
    public enum RebootEventType
    {
        CspUpdate = 1,
        CspInstall = 2,
        CspUninstall = 3,
        Cleaner = 4
    }
}
