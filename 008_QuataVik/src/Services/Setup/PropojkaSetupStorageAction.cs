using QuataVik.Services.Abstractions;
using QuataVik.Services.Storage.Abstractions;

namespace QuataVik.Services.Setup;

/// <summary>Outcome of the storage step: whether the bucket answered, and why not.</summary>
public sealed record PropojkaSetupStorageResult(bool Success, string? Detail, StorageProviderKind ProviderKind);

/// <summary>
/// The storage step of the setup: connects to the bucket with the entered keys through the
/// storage provider the settings select, and lists it once to prove access.
/// </summary>
public sealed class PropojkaSetupStorageAction
{
    private readonly IObjectStorageProviderFactory _providerFactory;
    private readonly IS3StorageProviderSelectionResolver _selectionResolver;

    public PropojkaSetupStorageAction(
        IObjectStorageProviderFactory providerFactory,
        IS3StorageProviderSelectionResolver selectionResolver)
    {
        _providerFactory = providerFactory;
        _selectionResolver = selectionResolver;
    }

    public async Task<PropojkaSetupStorageResult> ApplyAsync(
        PropojkaSetupStorageRequest request,
        CancellationToken cancellationToken = default)
    {
        var kind = _selectionResolver.ResolveDataProviderKind();
        try
        {
            var provider = _providerFactory.Create(kind);
            await provider.ConnectAsync(request.Connection, cancellationToken).ConfigureAwait(false);
            if (!provider.IsConnected)
            {
                return new PropojkaSetupStorageResult(false, "The storage did not accept the connection.", kind);
            }

            await foreach (var _ in provider.ListObjectsAsync(request.Bucket, string.Empty, ct: cancellationToken).ConfigureAwait(false))
            {
                break;
            }

            return new PropojkaSetupStorageResult(true, null, kind);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            return new PropojkaSetupStorageResult(false, ex.Message, kind);
        }
    }
}
