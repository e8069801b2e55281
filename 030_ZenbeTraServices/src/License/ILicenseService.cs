using ZenbeTra.Models;

namespace ZenbeTra.Services.License;

public interface ILicenseService
{
    /// <summary>The licences of the libraries the app uses (those with a type and an address).</summary>
    IEnumerable<LicenseInfo> GetLibraryLicenses();
}
