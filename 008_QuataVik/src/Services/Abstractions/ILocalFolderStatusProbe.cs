/*
 * Declares an asynchronous, cancellable probe that returns a LocalFolderStatus for one folder
 * path.
 */
namespace QuataVik.Services.Abstractions;

public interface ILocalFolderStatusProbe
{
    Task<LocalFolderStatus> ProbeAsync(string folder, CancellationToken cancellationToken = default);
}
