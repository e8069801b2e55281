/*
 * Lists the thumbprints of root and CA certificates, and installs either kind from a Base64 string
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TA.SW.Abstractions.Services.CertificateManagement
{
    public interface ICertificateManagementService
    {
        List<string> GetRootCertThumbs();
        Task InstallRootCert(string certBase64);
        List<string> GetCACertThumbs();
        Task InstallCACert(string certBase64);
    }
}
