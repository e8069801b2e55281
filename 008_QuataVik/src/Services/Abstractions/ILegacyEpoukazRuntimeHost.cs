using System.Security.Cryptography.X509Certificates;
using QuataVik.Legacy;
using QuataVik.Services.Runtime;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Host services the referral flow needs: logging, certificate choice, signature settings and
/// completion.
/// </summary>
internal interface ILegacyEpoukazRuntimeHost
{
    void WriteLogItem(LogFlag flag, params object[] parameters);
    void WriteLogItemStatus(LogFlag flag);
    /// <summary>
    /// Certificate selection is async because it may wait for user input.
    /// </summary>
    Task<CertificateSelectionResult> SelectCertificateAsync(
        X509Certificate2 certificate,
        EpoukazProcessInfo processInfo);

    /// <summary>
    /// Returns false when no name can be read from the certificate, so callers must check before
    /// using certificateName.
    /// </summary>
    bool TryGetCertificateName(X509Certificate2 certificate, out string certificateName);
    string ResolveElectronicPrescriptionProfileName(X509Certificate2 certificate);

    Task SaveSignatureSettingsAsync(
        X509Certificate2 certificate,
        EpoukazProcessInfo processInfo,
        Guid userId);

    /// <summary>
    /// Signals the end of the flow; success carries the final outcome to the host.
    /// </summary>
    void SetComplete(bool success);
}
