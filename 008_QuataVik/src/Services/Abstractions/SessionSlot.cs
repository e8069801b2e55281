/*
 * Keeps separate session slots for the daemon, for S3 work and for short-lived use.
 */
namespace QuataVik.Services.Abstractions;

public enum SessionSlot
{
    Daemon,
    S3,
    Ephemeral
}
