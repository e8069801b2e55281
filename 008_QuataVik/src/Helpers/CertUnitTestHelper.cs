/*
 * GetUnitTestCert always returns null, so callers get no certificate.
 */
using System.Security.Cryptography.X509Certificates;

namespace QuataVik.Helpers
{
    public static class CertUnitTestHelper
    {
        public static X509Certificate2? GetUnitTestCert()
        {
            return null;
        }
    }
}
