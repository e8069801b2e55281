/*
 * Tracks initialization from not started, through in progress, to success or failure.
 */
namespace QuataVik.Services.Abstractions;

internal enum LegacyInitState
{
    NotStarted,
    InProgress,
    Succeeded,
    Failed
}
