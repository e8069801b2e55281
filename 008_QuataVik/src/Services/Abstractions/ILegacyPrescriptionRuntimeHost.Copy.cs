using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Callbacks the prescription flow uses for logging, certificate choice, saving settings and
/// completion.
/// </summary>
public interface ILegacyPrescriptionRuntimeHost
{
    void WriteLogItem(LogFlag flag, params object[] parameters);
    void WriteLogItemStatus(LogFlag flag);
    Task<CertificateSelectionResult> SelectCertificateAsync(X509Certificate2 certificate, PrescriptionProcessInfo processInfo);
    bool TryGetCertificateName(X509Certificate2 certificate, out string certificateName);
    string ResolveElectronicPrescriptionProfileName(X509Certificate2 certificate);
    Task SaveSignatureSettingsAsync(X509Certificate2 certificate, PrescriptionProcessInfo processInfo, Guid userId);
    void SetComplete(bool success);
}
