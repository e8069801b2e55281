using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace QuataVik.Helpers
{
    public static class CertificateExtensionsHelper
    {
        private const string QcStatementsOid = "1.3.6.1.5.5.7.1.3"; // OID QC Statements (RFC 3739)
        private const string CertificatePoliciesOid = "2.5.29.32"; // OID Политики сертификата

        /// <summary>
        /// Префиксы OID квалифицированных политик
        /// </summary>
        private static readonly string[] QualifiedPolicyOidPrefixes =
        [
            "0.4.0.1456." // ETSI QCP OID
        ];


        /// <summary>
        ///  Проверяет, является ли сертификат квалифицированным (содержит расширение QC Statements или квалифицированную политику).
        /// </summary>
        /// <param name="certificate">Проверяемый сертификат.</param>
        public static bool IsQualifiedCertificate(X509Certificate2 certificate)
        {
            // Qualified if any extension is QC Statements or the policies extension names a policy
            // under a qualified prefix.
            if (certificate == null)
                throw new ArgumentNullException(nameof(certificate));

            // Простейший критерий: присутствие расширения QC Statements либо политики с квалифицированным префиксом
            foreach (var ext in certificate.Extensions)
            {
                var oid = ext?.Oid?.Value;
                if (string.IsNullOrWhiteSpace(oid)) continue;

                if (string.Equals(oid, QcStatementsOid, StringComparison.Ordinal))
                    return true;

                if (string.Equals(oid, CertificatePoliciesOid, StringComparison.Ordinal))
                {
                    // Format(false) содержит OID-ы политик — ищем квалифицированные префиксы
                    var s = ext.Format(false);
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        foreach (var pfx in QualifiedPolicyOidPrefixes)
                        {
                            if (s.Contains(pfx, StringComparison.Ordinal))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

    }
}
