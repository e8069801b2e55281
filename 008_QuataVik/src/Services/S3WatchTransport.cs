/*
 * Adapts a watch request into the storage provider's mirror-and-watch call. It passes the folder,
 * bucket, delete and overwrite flags straight through, wraps the progress handler in
 * `Progress<T>`, and forwards the token and the completion callback.
 */
using QuataVik.Services.Abstractions;
using QuataVik.Services.Storage.Abstractions;

namespace QuataVik.Services;

internal sealed class S3WatchTransport : IS3WatchTransport
{
    public Task RunAsync(S3WatchTransportRequest request, CancellationToken token)
    {
        return request.StorageProvider.MirrorLocalToBucketWatchAsync(
            request.LocalFolder,
            request.Bucket,
            string.IsNullOrWhiteSpace(request.Prefix) ? null : request.Prefix,
            request.RemoveOnDelete,
            request.Overwrite,
            6000,
            progress: new Progress<StorageTransferProgress>(request.OnProgress),
            ct: token,
            onFileCompleted: request.OnFileCompleted);
    }
}
