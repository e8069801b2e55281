/*
 * Result of picking a signing certificate: chosen, cancelled, or the preferred certificate missing
 * or expired.
 */
namespace QuataVik.Services.Runtime;

internal enum CertificateSelectionOutcome
{
    Selected,
    Cancelled,
    PreferredNotFound,
    PreferredExpired
}
