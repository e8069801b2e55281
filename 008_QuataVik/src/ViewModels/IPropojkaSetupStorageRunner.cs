/*
 * Applies a PropojkaSetupStorageRequest asynchronously and returns a PropojkaSetupStorageResult;
 * the cancellation token is optional.
 */
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Setup;

namespace QuataVik.ViewModels;

public interface IPropojkaSetupStorageRunner
{
    Task<PropojkaSetupStorageResult> ApplyAsync(
        PropojkaSetupStorageRequest request,
        CancellationToken cancellationToken = default);
}
