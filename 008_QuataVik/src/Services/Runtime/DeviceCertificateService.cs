using System.Security.Cryptography.X509Certificates;
using QuataVik.Infrastructure.Runtime;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Runtime;

/// <summary>The device's client certificate, kept by <see cref="ClientCertificateManager"/>.</summary>
internal sealed class DeviceCertificateService : IDeviceCertificateService
{
    public Task<X509Certificate2> GetOrCreateClientCertificate(Guid idDevice) => ClientCertificateManager.GetOrCreateClientCertificate(idDevice);

    public string ExportPublicCertificatePem(X509Certificate2 certificate) => ClientCertificateManager.ExportPublicCertificatePem(certificate);

    public Task<bool> DeleteClientCertificate() => ClientCertificateManager.DeleteClientCertificate();
}
