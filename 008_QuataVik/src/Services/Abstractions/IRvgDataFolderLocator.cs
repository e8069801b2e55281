using QuataVik.Services.RomexisPairing;

namespace QuataVik.Services.Abstractions;

public interface IRvgDataFolderLocator
{
    /// <summary>
    /// Runs folder discovery across all vendors.
    /// </summary>
    RvgDataFolderDiscoveryResult Discover(CancellationToken cancellationToken = default);

    /// <summary>
    /// Vyhledá složky jen pro daného výrobce: cesty z registru / známé RTGViewer layouty
    /// / Carestream vendorGlobal atd. Vrací deduplikovaný seznam „Data probing“
    /// kandidátů pro UI výběr.
    /// </summary>
    IReadOnlyList<RvgDataFolderCandidate> DiscoverForVendor(string vendorId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Stejné skenovací kořeny, jako používá <see cref="DiscoverForVendor"/> před poctivým ověřením vendoru.
    /// </summary>
    IReadOnlyList<string> ScanRoots();
}
