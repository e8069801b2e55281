/*
 * Application display name, plus the placeholder shown when the version can't be determined.
 */
namespace QuataVik.Services.Constants;

internal static class LegacyAppConstants
{
    internal const string Name = "Torterex Propojka";
    internal const string VersionUnknown = "?";
}
