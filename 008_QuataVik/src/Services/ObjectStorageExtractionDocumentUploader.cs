/*
 * Uploads a JSON document to object storage, first checking bucket, relative path and credentials
 * and returning a failure code instead of throwing when one is blank. Connected providers are
 * cached by provider kind and credential pair in a concurrent dictionary of lazy tasks, so
 * parallel uploads with the same key share one connect. A connect that throws is evicted from the
 * cache and rethrown, so the next call retries it. Errors from the upload itself propagate to the
 * caller.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Storage.Abstractions;
using QuataVik.Services.Settings;

namespace QuataVik.Services;

internal sealed record ExtractionDocumentUploadRequest(
    string Bucket,
    string Prefix,
    string RelativePath,
    string Json,
    string AccessKey,
    string SecretKey);

/// <summary>
/// Reason is null on success and a short fixed code on failure.
/// </summary>
internal sealed record ExtractionDocumentUploadOutcome(bool Success, string Reason)
{
    public static ExtractionDocumentUploadOutcome Ok() => new(true, null);

    public static ExtractionDocumentUploadOutcome Failed(string reason) => new(false, reason);
}

internal sealed class ObjectStorageExtractionDocumentUploader : IExtractionDocumentUploader
{
    private readonly IObjectStorageProviderFactory _factory;
    private readonly IS3StorageProviderSelectionResolver _providerSelectionResolver;
    private readonly IAppConfig _appConfig;
    /// <summary>
    /// Entries leave the cache only when their connect throws; ordinal comparison matches keys
    /// exactly.
    /// </summary>
    private readonly ConcurrentDictionary<string, Lazy<Task<IObjectStorageProvider>>> _connections =
        new(StringComparer.Ordinal);

    /// <summary>
    /// Without an app config no host can be resolved, so only providers that the factory returns
    /// already connected will work.
    /// </summary>
    public ObjectStorageExtractionDocumentUploader(
        IObjectStorageProviderFactory factory,
        IS3StorageProviderSelectionResolver providerSelectionResolver,
        IAppConfig appConfig = null)
    {
        _factory = factory;
        _providerSelectionResolver = providerSelectionResolver;
        _appConfig = appConfig;
    }

    public async Task<ExtractionDocumentUploadOutcome> UploadAsync(
        ExtractionDocumentUploadRequest request,
        CancellationToken token)
    {
        // Checks run in this order and the first failure wins, e.g. a blank bucket with blank keys
        // yields bucket-missing; none of them touch the cache.
        if (string.IsNullOrWhiteSpace(request.Bucket))
            return ExtractionDocumentUploadOutcome.Failed("bucket-missing");

        if (string.IsNullOrWhiteSpace(request.RelativePath))
            return ExtractionDocumentUploadOutcome.Failed("relative-path-missing");

        if (string.IsNullOrWhiteSpace(request.AccessKey) || string.IsNullOrWhiteSpace(request.SecretKey))
            return ExtractionDocumentUploadOutcome.Failed("credentials-missing");

        // A null resolver falls back to the enum's zero value.
        var providerKind = _providerSelectionResolver?.ResolveWatchProviderKind() ?? 0;
        // Invariant culture keeps the key stable across locales. The secret key is part of it,
        // so a changed secret for the same access key opens a new connection.
        var key = string.Create(System.Globalization.CultureInfo.InvariantCulture,
            $"{providerKind}|{request.AccessKey}|{request.SecretKey}");
        // GetOrAdd may build extra Lazy wrappers under a race, but only the stored one is
        // returned, and ExecutionAndPublication runs its ConnectAsync at most once.
        var connectionTask = _connections.GetOrAdd(
            key,
            _ => new Lazy<Task<IObjectStorageProvider>>(() => ConnectAsync(providerKind, request.AccessKey, request.SecretKey), LazyThreadSafetyMode.ExecutionAndPublication));

        IObjectStorageProvider provider;
        try
        {
            provider = await connectionTask.Value.ConfigureAwait(false);
        }
        catch
        {
            // A Lazy caches a faulted task, so without this removal every later call with the same
            // key would rethrow the same error.
            _connections.TryRemove(key, out _);
            throw;
        }

        // A null prefix is sent as empty; the bucket name is lowercased, as the watchers use it.
        await provider.UploadExtractionMetadataAsync(request.Bucket.ToLowerInvariant(), request.Prefix ?? string.Empty, request.RelativePath, request.Json, token).ConfigureAwait(false);
        return ExtractionDocumentUploadOutcome.Ok();
    }

    private async Task<IObjectStorageProvider> ConnectAsync(
        StorageProviderKind providerKind,
        string accessKey,
        string secretKey)
    {
        var provider = _factory.Create(providerKind);
        if (!provider.IsConnected)
        {
            var uploaderHost = _appConfig is null ? null : S3EndpointResolver.Resolve(_appConfig, providerKind);
            if (string.IsNullOrWhiteSpace(uploaderHost))
                throw new InvalidOperationException("The S3 host was not provided by ApiCore for this deployment. Connect to ApiCore so the device profile brings its S3 endpoint, or run the S3 setup wizard to fetch and cache it.");
            await provider.ConnectAsync(new ObjectStorageConnectionOptions(
                Endpoint: uploaderHost,
                AccessKey: accessKey,
                SecretKey: secretKey)).ConfigureAwait(false);
        }

        return provider;
    }
}
