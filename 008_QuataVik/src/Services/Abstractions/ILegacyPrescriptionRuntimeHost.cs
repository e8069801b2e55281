using System.Security.Cryptography.X509Certificates;
using QuataVik.Legacy;
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Host services for the prescription flow; same shape as the referral host plus CSP logging.
/// </summary>
internal interface ILegacyPrescriptionRuntimeHost
{
    /// <summary>
    /// Writes cryptographic service provider details to the log.
    /// </summary>
    void WriteCspInfo(string cspInfo);
    void WriteLogItem(LogFlag flag, params object[] parameters);
    void WriteLogItemStatus(LogFlag flag);
    Task<CertificateSelectionResult> SelectCertificateAsync(
        X509Certificate2 certificate,
        PrescriptionProcessInfo processInfo);

    /// <summary>
    /// Returns false when no name can be read; certificateName must not be used then.
    /// </summary>
    bool TryGetCertificateName(X509Certificate2 certificate, out string certificateName);
    string ResolveElectronicPrescriptionProfileName(X509Certificate2 certificate);

    /// <summary>
    /// Saves the chosen certificate as signature settings for the user.
    /// </summary>
    Task SaveSignatureSettingsAsync(
        X509Certificate2 certificate,
        PrescriptionProcessInfo processInfo,
        Guid userId);

    void SetComplete(bool success);
}
