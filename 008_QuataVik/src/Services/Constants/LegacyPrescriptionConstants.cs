/*
 * Status strings and XML signature settings for the prescription flow. Signing uses RSA-SHA256,
 * exclusive canonicalization including comments, SHA-256 digests and the ds prefix. The values are
 * the same as in LegacyEpoukazConstants, but they are kept apart, so editing one set doesn't
 * change the other.
 */
namespace QuataVik.Services.Constants;

internal static class LegacyPrescriptionConstants
{
    internal const string StatusSigned = "EXT_SIGNED";
    internal const string StatusErrorSign = "EXT_ERROR_SIGN";
    internal const string StatusErrorRead = "EXT_ERROR_READ";
    internal const string StatusErrorCert = "EXT_ERROR_CERT";
    internal const string StatusErrorCertPreferredNotFound = "EXT_ERROR_CERT_PREFERRED_NOT_FOUND";
    internal const string StatusErrorCertPreferredExpired = "EXT_ERROR_CERT_PREFERRED_EXPIRED";
    internal const string SignProcessDescription = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
    internal const string SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
    internal const string CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#WithComments";
    internal const string DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
    internal const string XmlPrefix = "ds";
}
