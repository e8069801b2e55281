/*
 * Signing state of a package in PackageSignResult, serialized by member name.
 */
namespace TA.OS.PerformCommands.Abstractions.Models;

public enum SignStatus
{
    Signed = 0,
    WaitingForAdditionalSign = 1
}
