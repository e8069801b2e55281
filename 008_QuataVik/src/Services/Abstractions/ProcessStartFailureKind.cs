/*
 * Classifies why starting a process failed, with None for no failure and elevation cases kept
 * separate.
 */
namespace QuataVik.Services.Abstractions;

public enum ProcessStartFailureKind
{
    None,
    RequiresElevation,
    AccessDenied,
    UserCanceledElevation,
    Unknown,
    FileNotFound
}
