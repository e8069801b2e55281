/*
 * Result of checking a local folder, from unset or missing through unreadable or empty to ready.
 */
namespace QuataVik.Services.Abstractions;

public enum LocalFolderState
{
    NotConfigured,
    Missing,
    NotADirectory,
    Unreadable,
    Empty,
    Ready
}
