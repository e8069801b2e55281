/*
 * Decides whether an X.509 certificate counts as qualified by walking its extensions in order. It
 * returns true at the first qcStatements extension, or at the first certificate-policies extension
 * whose text rendering contains a listed prefix; otherwise it returns false.
 */
using System.Security.Cryptography.X509Certificates;

namespace QuataVik.Services.Certificates;

public static class CertificateExtensionsHelper
{
    private const string QcStatementsOid = "1.3.6.1.5.5.7.1.3";
    private const string CertificatePoliciesOid = "2.5.29.32";

    /// <summary>
    /// The trailing dot keeps a match inside its own arc: "0.4.0.1456.1" matches, while
    /// "0.4.0.14560.1" does not.
    /// </summary>
    private static readonly string[] QualifiedPolicyOidPrefixes =
    {
        "0.4.0.1456.", 
    };

    public static bool IsQualifiedCertificate(this X509Certificate2 certificate)
    {
        if (certificate is null)
        {
            throw new ArgumentNullException(nameof(certificate));
        }
        foreach (var extension in certificate.Extensions)
        {
            if (extension is null)
            {
                continue;
            }
            var oid = extension.Oid?.Value;
            if (string.IsNullOrWhiteSpace(oid))
            {
                continue;
            }

            // The mere presence of this extension is enough; its contents are never inspected.
            if (string.Equals(oid, QcStatementsOid, StringComparison.Ordinal))
            {
                return true;
            }

            if (string.Equals(oid, CertificatePoliciesOid, StringComparison.Ordinal))
            {
                // This is a substring search over the single-line text rendering, not a parse of
                // the policy list.
                var formatted = extension.Format(false);
                if (!string.IsNullOrWhiteSpace(formatted))
                {
                    foreach (var prefix in QualifiedPolicyOidPrefixes)
                    {
                        if (formatted.Contains(prefix, StringComparison.Ordinal))
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }
}
