/*
 * Holds two flags gathered during a request for CpLicenseExpiresService to check; Reset sets both
 * back to false.
 */
using Processor.Interfaces.Support;

namespace Processor.Support;

public class CertificateLicenseInfo : ICertificateLicenseInfo
{
    public bool PrivateKeyUsed { get; set; }

    public bool AreAllCertsWithCpLicense { get; set; }

    public void Reset()
    {
        PrivateKeyUsed = false;
        AreAllCertsWithCpLicense = false;
    }
}
