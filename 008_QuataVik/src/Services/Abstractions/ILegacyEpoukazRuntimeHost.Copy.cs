using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Callbacks the e-referral flow uses for logging, certificate choice and completion.
/// </summary>
public interface ILegacyEpoukazRuntimeHost
{
    void WriteLogItem(LogFlag flag, params object[] parameters);
    void WriteLogItemStatus(LogFlag flag);
    Task<CertificateSelectionResult> SelectCertificateAsync(X509Certificate2 certificate, EpoukazProcessInfo processInfo);
    bool TryGetCertificateName(X509Certificate2 certificate, out string certificateName);
    string ResolveElectronicPrescriptionProfileName(X509Certificate2 certificate);
    Task SaveSignatureSettingsAsync(X509Certificate2 certificate, EpoukazProcessInfo processInfo, Guid userId);
    void SetComplete(bool success);
}
