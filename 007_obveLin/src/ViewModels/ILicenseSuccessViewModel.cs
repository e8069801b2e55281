using obveLin.Models;

namespace obveLin.ViewModels;

/// <summary>
/// Read-only surface of the license-success view.
/// </summary>
public interface ILicenseSuccessViewModel
{
    /// <summary>
    /// May be null; the string members below are display text.
    /// </summary>
    License? CurrentLicense { get; }
    string   LicenseExpiryDate { get; }
    string   LicenseType { get; }
    string   LicenseStatus { get; }
}
