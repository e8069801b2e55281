/*
 * Status strings for the CSSZ signing flow: success, or a certificate, read or signing error.
 */
namespace QuataVik.Services.Constants;

internal static class LegacyCsszConstants
{
    internal const string StatusSigned = "EXT_SIGNED";
    internal const string StatusErrorCert = "EXT_ERROR_CERT";
    internal const string StatusErrorRead = "EXT_ERROR_READ";
    internal const string StatusErrorSign = "EXT_ERROR_SIGN";
}
