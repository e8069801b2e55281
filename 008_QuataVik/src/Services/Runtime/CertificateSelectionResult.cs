using System.Security.Cryptography.X509Certificates;

namespace QuataVik.Services.Runtime;

/// <summary>
/// Result of a certificate-selection flow. Small immutable value; the caller
/// uses switch-on-Outcome to decide whether to proceed or abort and whether
/// to persist the selection.
/// </summary>
internal readonly record struct CertificateSelectionResult(
    CertificateSelectionOutcome Outcome,
    X509Certificate2? Certificate,
    bool RememberSelection)
{
    /// <summary>
    /// Only this factory carries a certificate. Every other outcome has a null Certificate and
    /// RememberSelection false, so read Certificate only after matching Selected. A certificate
    /// taken without the picker (the named or the only one) counts as remembered, so it turns no
    /// prompting on for later signing.
    /// </summary>
    public static CertificateSelectionResult Selected(X509Certificate2 certificate, bool rememberSelection = true)
        => new(CertificateSelectionOutcome.Selected, certificate, rememberSelection);

    public static CertificateSelectionResult Cancelled()
        => new(CertificateSelectionOutcome.Cancelled, null, false);

    public static CertificateSelectionResult PreferredNotFound()
        => new(CertificateSelectionOutcome.PreferredNotFound, null, false);

    public static CertificateSelectionResult PreferredExpired()
        => new(CertificateSelectionOutcome.PreferredExpired, null, false);
}
