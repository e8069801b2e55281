/*
 * Declares asynchronous, cancellable resolution of a data root from an install path that may be
 * null.
 */
namespace QuataVik.Services.Abstractions;

public interface IRomexisDataRootResolver
{
    Task<RomexisDataRootResolution> ResolveAsync(string? installPath, CancellationToken cancellationToken = default);
}
