/*
 * Profile identifiers sign, contract and erecept, stored as plain lower-case strings.
 */
namespace QuataVik.Services.Constants;

internal static class LegacyProfileConstants
{
    public const string Sign = "sign";
    public const string Contract = "contract";
    public const string Erecept = "erecept";
}
