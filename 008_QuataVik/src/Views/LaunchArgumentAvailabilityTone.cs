/*
 * Internal three-level tone with Ok, Info and Warn, numbered 0 to 2.
 */
namespace QuataVik.Views;

internal enum LaunchArgumentAvailabilityTone
{
    Ok,
    Info,
    Warn,
}
