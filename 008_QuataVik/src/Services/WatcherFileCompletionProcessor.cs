/*
 * Takes a file the watcher has finished with and turns it into an external data request, plus an
 * extraction document in object storage. Files under the internal `_thumbnails`, `_metadata` and
 * `_extraction` folders, and application artifacts, are dropped first. Thumbnails are then
 * rendered behind a semaphore that every call on the instance shares. Identifier and source
 * metadata are gathered, wrapped in a size-limited envelope and run through the pairing filter
 * rules before the post. After a successful post, the envelope JSON is written locally and
 * uploaded. Each outcome is recorded in local sync metadata, and
 * `RetryPendingExtractionUploadsAsync` reads that record back to retry pending uploads.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;
using QuataVik.Services.Settings;

namespace QuataVik.Services;

internal sealed class WatcherFileCompletionProcessor : IWatcherFileCompletionProcessor
{
    private static readonly FastLog Log = FastLog.Wrap(NLog.LogManager.GetCurrentClassLogger());
    /// <summary>
    /// Read once in the constructor, so changing this setting only affects instances created
    /// afterwards.
    /// </summary>
    private const string ThumbnailRenderMaxConcurrencyConfigKey = "Local:Watchers:ThumbnailRenderMaxConcurrency";
    /// <summary>
    /// Used when the key is absent; configured values are clamped to the min/max range below.
    /// </summary>
    private const int DefaultThumbnailRenderMaxConcurrency = 2;
    private const int MinThumbnailRenderMaxConcurrency = 1;
    private const int MaxThumbnailRenderMaxConcurrency = 16;
    private readonly IApiCoreHelper _apiCoreHelper;
    private readonly IAppConfig _appConfig;
    private readonly IS3SessionRepairService _s3SessionRepairService;
    private readonly TimeProvider _timeProvider;
    private readonly IPatientIdentifierExtractor _patientIdentifierExtractor;
    private readonly IMetadataSourceExtractor _metadataSourceExtractor;
    /// <summary>
    /// Null when neither an uploader nor a storage provider factory was supplied; both upload paths
    /// then return early without touching storage.
    /// </summary>
    private readonly IExtractionDocumentUploader? _extractionDocumentUploader;
    /// <summary>
    /// Shared by every ProcessAsync call on this instance, so the limit applies per processor, not
    /// per call.
    /// </summary>
    private readonly SemaphoreSlim _thumbnailRenderGate;
    private readonly int _thumbnailRenderMaxConcurrency;

    public WatcherFileCompletionProcessor(
        Abstractions.IApiCoreHelper apiCoreHelper,
        IS3SessionRepairService s3SessionRepairService,
        TimeProvider timeProvider,
        IAppConfig appConfig,
        IPatientIdentifierExtractor patientIdentifierExtractor,
        IMetadataSourceExtractor metadataSourceExtractor,
        Services.Storage.Abstractions.IObjectStorageProviderFactory? storageProviderFactory = null,
        Services.Abstractions.IS3StorageProviderSelectionResolver? storageProviderSelectionResolver = null,
        IExtractionDocumentUploader? extractionDocumentUploader = null)
    {
        _apiCoreHelper = apiCoreHelper;
        _appConfig = appConfig;
        _s3SessionRepairService = s3SessionRepairService;
        _timeProvider = timeProvider;
        _patientIdentifierExtractor = patientIdentifierExtractor;
        _metadataSourceExtractor = metadataSourceExtractor;
        // An explicitly injected uploader takes precedence. Otherwise one is built only when a
        // storage factory exists, and the selection resolver may still be null at that point.
        _extractionDocumentUploader = extractionDocumentUploader
            ?? (storageProviderFactory is null
                ? null
                : new ObjectStorageExtractionDocumentUploader(
                    storageProviderFactory,
                    storageProviderSelectionResolver,
                    appConfig));
        _thumbnailRenderMaxConcurrency = ResolveThumbnailRenderMaxConcurrency(
            appConfig.Get<int?>(ThumbnailRenderMaxConcurrencyConfigKey));
        // Initial and maximum counts are equal, so at most this many renders run at once and extra
        // releases cannot raise the limit.
        _thumbnailRenderGate = new SemaphoreSlim(_thumbnailRenderMaxConcurrency, _thumbnailRenderMaxConcurrency);
    }

    public async Task ProcessAsync(Thumbs.PairingFileInfo info, string remotePath, CancellationToken token)
    {
        GlobalSettings globalSettings;
        try
        {
            // Global settings are read before any thumbnail work. An InvalidOperationException
            // here is treated as a bad metadata byte limit, and the file is dropped without
            // rendering or posting.
            globalSettings = new AppSettings(_appConfig).GetGlobalSettings();
        }
        catch (InvalidOperationException)
        {
            Log.Warn("ExternalDataRequest post skipped. Reason=InvalidMetadataByteLimit.");
            return;
        }

        // Despite its name, this holds the whole normalized path. A folder name matches only with
        // a slash on both sides, so "x/_metadata/a.json" is skipped but "x/_metadata_old/a.json"
        // is not.
        var folderTags = info.Filename.Replace('\\', '/');
        if (folderTags.Contains("/_thumbnails/", StringComparison.OrdinalIgnoreCase))
        {
            Log.Debug("Post/Thumbs skipped. Reason=Thumbnail folder.");
            return;
        }
        if (folderTags.Contains("/_metadata/", StringComparison.OrdinalIgnoreCase))
        {
            Log.Debug("Post/Thumbs skipped. Reason=Metadata folder.");
            return;
        }
        if (folderTags.Contains("/_extraction/", StringComparison.OrdinalIgnoreCase))
        {
            Log.Debug("Post/Thumbs skipped. Reason=Extraction folder.");
            return;
        }
        if (PairingFileSampler.IsApplicationArtifact(info.Filename))
        {
            Log.Debug("Post/Thumbs skipped. Reason=Application file.");
            return;
        }

        info.Extension = Path.GetExtension(info.Filename);
        // remoteBase is the object key's folder: "p1/scans/a.dcm" gives "p1/scans"; a key with no
        // slash, or a null key, gives an empty string.
        var normalizedKey = (info.ObjectKey ?? string.Empty).Replace('\\', '/');
        var lastSlash = normalizedKey.LastIndexOf('/');
        var remoteBase = lastSlash >= 0 ? normalizedKey[..lastSlash] : string.Empty;
        remoteBase = string.IsNullOrWhiteSpace(remoteBase) ? string.Empty : remoteBase;

        // The timestamp is taken before waiting so that only time spent queued for a render slot
        // is measured.
        var renderGateWaitStarted = System.Diagnostics.Stopwatch.GetTimestamp();
        await _thumbnailRenderGate.WaitAsync(token).ConfigureAwait(false);
        Thumbs.GenerateImagesResult result;
        var renderGateWaitElapsed = System.Diagnostics.Stopwatch.GetElapsedTime(renderGateWaitStarted);
        // Only waits longer than 250 ms are logged, which keeps normal traffic quiet while showing
        // when the limit is saturating.
        if (renderGateWaitElapsed > TimeSpan.FromMilliseconds(250))
        {
            Log.Debug(
                "Thumbnail render gate wait. WaitMs={WaitMs} MaxConcurrency={MaxConcurrency}",
                renderGateWaitElapsed.TotalMilliseconds,
                _thumbnailRenderMaxConcurrency);
        }
        // WaitAsync sits outside this try so a cancelled wait never releases a slot it did not
        // take. The finally returns the slot even when rendering throws.
        try
        {
            result = await Thumbs.GenerateImagesAsync(info.Filename, remoteBase).ConfigureAwait(false);
        }
        finally
        {
            _thumbnailRenderGate.Release();
        }
        // A failed render reporting ThumbnailFolder ends processing silently. Every other failure
        // still goes on to post without thumbnails.
        if (!result.Success && result.Status == Thumbs.GenerateImagesStatus.ThumbnailFolder)
        {
            return;
        }

        // The flag is set only for a successful result with ThumbnailsSaved status. The paths are
        // copied regardless and may be null, which the model later turns into empty strings.
        info.AreThumbnailsCreated = result.Success && result.Status == Thumbs.GenerateImagesStatus.ThumbnailsSaved;
        info.ThumbnailSmallPath = result.ThumbnailSmallPath;
        info.ThumbnailLargePath = result.ThumbnailLargePath;

        try
        {
            var settings = new AppSettings(_appConfig);
            // At most 1000 profiles are read. A file whose profile id matches none leaves
            // activeProfile null, so pairing, filter rules and profile credentials are all absent.
            var allProfiles = settings.GetExternalDataProfiles(1000).ToArray();
            var activeProfile = allProfiles.FirstOrDefault(profile => profile.IdExternalDataProfile == info.idExternalDataProfile);
            var selectorRegistry = MetadataSourceBounds.ActiveSelectorRegistry.Create(activeProfile?.Pairing);
            // The selector registry is only in effect while metadata is loaded and is disposed
            // before the S3 session check.
            using (MetadataSourceBounds.UseActiveSelectorRegistry(selectorRegistry))
            {
                await LoadFileInfoAsync(info, result, selectorRegistry?.SidecarSelectors ?? [], token);
            }
            // force: false asks only for the session to be usable. A false result drops this file
            // without posting or uploading anything.
            var s3SessionReady = await _s3SessionRepairService
                .EnsureS3SessionAsync(SessionSlot.Daemon, token, force: false)
                .ConfigureAwait(false);
            if (!s3SessionReady)
            {
                Log.Warn("ExternalDataRequest post skipped because S3 session repair is still pending.");
                return;
            }

            // The location is resolved here so the envelope names the same relative path that
            // UploadExtractionDocumentAsync later computes for the upload.
            var extractionLocation = ResolveExtractionLocation(
                info,
                activeProfile,
                remotePath);
            // An empty relative path, meaning no object key, composes the envelope without an
            // extraction document reference.
            var envelopeResult = FileMetadataEnvelopeComposer.Compose(
                info.FileMetadata,
                activeProfile?.Pairing,
                activeProfile?.LegacyPairing,
                globalSettings.MaxFileMetadataJsonBytes,
                extractionLocation.RelativePath.Length == 0 ? null : new ExtractionDocumentFile(
                    extractionLocation.RelativePath,
                    info.FileSize));
            if (!envelopeResult.IsSuccess)
            {
                Log.Error("ExternalDataRequest post failed. Code={Code}", envelopeResult.ErrorCode);
                return;
            }

            // Never post files located inside a system folder of the profile's root.
            if (SyncFolderGuard.IsInsideSystemFolderOfRoot(activeProfile?.Path, info.Filename))
            {
                Log.Debug("Skipping a file inside a system folder. Path={Path}", info.Filename);
                return;
            }

            // Filter rules: skipped files are neither posted nor uploaded.
            if (ShouldSkipByFilter(info, activeProfile, envelopeResult.FileMetadataJson))
            {
                return;
            }

            // The DICOM creation string wins when it parses. Otherwise the file's creation time is
            // used, or the current UTC time when that is null, converted to UTC.
            if (!DateTime.TryParse(info.DiComFileCreated, out var fileCreated))
            {
                fileCreated = (info.FileCreated ?? _timeProvider.GetUtcNow().UtcDateTime).ToUniversalTime();
            }

            var model = new Thumbs.ExternalDataRequestModel
            {
                IdExternalDataProfile = info.idExternalDataProfile,
                FileName = Path.GetFileName(info.Filename),
                FileExtension = Path.GetExtension(info.Filename) ?? string.Empty,
                ObjectKey = info.ObjectKey ?? string.Empty,
                PersonalId = info.ID ?? string.Empty,
                FileCreated = fileCreated,
                FileSize = info.FileSize,
                MimeType = info.MimeType ?? "application/octet-stream",
                ThumbnailSmallPath = info.ThumbnailSmallPath ?? string.Empty,
                ThumbnailLargePath = info.ThumbnailLargePath ?? string.Empty,
                FileMetadataJson = envelopeResult.FileMetadataJson
            };

            var postResult = await _apiCoreHelper.PostExternalDataRequestAsync(model, token);
            // Both failure branches return without uploading. The too-large case only adds the
            // response code type to the log.
            if (!postResult.IsSuccessStatusCode)
            {
                if (postResult.IsFileMetadataTooLarge)
                {
                    Log.Warn(
                        "ExternalDataRequest post failed. StatusCode={StatusCode} Code={Code}",
                        postResult.StatusCode,
                        postResult.CodeType);
                    return;
                }

                Log.Warn("ExternalDataRequest post failed. StatusCode={StatusCode}", postResult.StatusCode);
                return;
            }

            Log.Debug("ExternalDataRequest posted.");
            // The extraction document is the same envelope JSON that was just posted, and it is
            // only uploaded after a successful post.
            await UploadExtractionDocumentAsync(info, activeProfile, remotePath, model.FileMetadataJson, token)
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // Any exception inside the try, cancellation included, is logged by type name only and
            // not rethrown. Cancellation while waiting on the render gate happens outside this
            // block and does propagate.
            Log.Error("ExternalDataRequest post failed. FailureType={FailureType}", ex.GetType().Name);
        }
    }

    /// <summary>
    /// Runs the configured patient-identifier extractor for the file, falling back to DICOM
    /// patient info when it finds nothing. Source metadata is extracted separately by the
    /// pairing sidecar rules and merged in.
    /// </summary>
    private async Task LoadFileInfoAsync(
        Thumbs.PairingFileInfo info,
        Thumbs.GenerateImagesResult result,
        IReadOnlyList<ExternalDataPairingV2SelectorSettings> sidecarSelectors,
        CancellationToken token)
    {
        // Base file info is filled first so that the extractors below can overwrite ID and
        // FileMetadata.
        MinIOS3.PairingFile.GetFileInfo(info.Filename, info);

        var identity = await _patientIdentifierExtractor.TryExtractAsync(info.Filename, token).ConfigureAwait(false);
        if (identity is not null)
        {
            // The identity's metadata replaces FileMetadata only when it is non-null; otherwise
            // the value from GetFileInfo stays.
            info.ID = identity.PersonalId;
            if (identity.MetadataJson is not null)
            {
                info.FileMetadata = identity.MetadataJson;
            }
        }
        else if (result.Type == Thumbs.ImageProcessor.FODicom)
        {
            // The DICOM fallback runs only when no identity was found and the image went through
            // the FODicom processor. Read errors are swallowed, so a missing patient block never
            // stops the post.
            try
            {
                MinIOS3.DicomMetadataReader.LoadPatientInfo(info.Filename, info);
            }
            catch
            {
                // ignored
            }
        }

        var extracted = await _metadataSourceExtractor.TryExtractAsync(info.Filename, sidecarSelectors, token).ConfigureAwait(false);
        // Extracted source metadata is merged only when the current FileMetadata passes the
        // composer's well-formedness check. Otherwise the extracted result is discarded and
        // FileMetadata is left as it was.
        if (extracted is not null && FileMetadataEnvelopeComposer.IsMetadataJsonWellFormed(info.FileMetadata))
        {
            info.FileMetadata = MergeSourceMetadata(info.FileMetadata, extracted);
        }
    }

    /// <summary>
    /// Writes the document to local sync metadata, resolves its object location, uploads it and
    /// records success or failure for the retry pass. The local write comes before the location
    /// check, so it happens even when the upload is then recorded as failed.
    /// </summary>
    private async Task UploadExtractionDocumentAsync(
        Thumbs.PairingFileInfo info,
        ExternalDataProfileSettings? activeProfile,
        string remotePath,
        string documentJson,
        CancellationToken token)
    {
        if (_extractionDocumentUploader is null)
        {
            Log.Debug("Extraction document upload skipped. Reason=UploaderUnavailable.");
            return;
        }

        if (string.IsNullOrWhiteSpace(documentJson))
        {
            Log.Debug("Extraction document upload skipped. Reason=NoDocument.");
            return;
        }

        MinIOS3.LocalFileSyncMetadata.WriteExtractionMetadata(info.Filename, documentJson);

        var location = ResolveExtractionLocation(info, activeProfile, remotePath);
        if (location.RelativePath.Length == 0)
        {
            RecordExtractionFailure(info.Filename, location.Bucket, "<none>", "object-key-missing");
            return;
        }

        // The full key is built only for logging; the uploader receives the prefix and relative
        // path separately.
        var objectKey = Services.Storage.Abstractions.ExtractionMetadataObject
            .BuildObjectKey(location.Prefix, location.RelativePath);

        var outcome = await TryUploadExtractionDocumentAsync(
                documentJson,
                location.Bucket,
                location.Prefix,
                location.RelativePath,
                activeProfile?.AccessKey,
                activeProfile?.SecretKey,
                token)
            .ConfigureAwait(false);
        if (outcome.Success)
        {
            MinIOS3.LocalFileSyncMetadata.RecordExtractionUploadSucceeded(info.Filename, _timeProvider.GetUtcNow());
            Log.Debug(
                "Extraction document uploaded. Bucket={Bucket} Key={Key}",
                location.Bucket,
                objectKey);
            return;
        }

        // A failed outcome without a reason is recorded as "unknown".
        RecordExtractionFailure(info.Filename, location.Bucket, objectKey, outcome.Reason ?? "unknown");
    }

    /// <summary>
    /// Retries every pending extraction document under localRoot and returns counts of pending,
    /// succeeded, failed and skipped files. Each pending file increments exactly one of the last
    /// three counters, so they add up to the pending count when the loop completes.
    /// </summary>
    public async Task<ExtractionRetrySummary> RetryPendingExtractionUploadsAsync(
        string localRoot,
        string? prefix,
        CancellationToken token)
    {
        if (_extractionDocumentUploader is null)
        {
            Log.Debug("Extraction retry skipped. Reason=UploaderUnavailable.");
            // Zero counts are returned without reading the pending index.
            return new ExtractionRetrySummary(0, 0, 0, 0);
        }

        if (string.IsNullOrWhiteSpace(localRoot))
        {
            Log.Debug("Extraction retry skipped. Reason=LocalRootMissing.");
            return new ExtractionRetrySummary(0, 0, 0, 0);
        }

        // The persistent pending-extraction index is the work list.
        var pending = MinIOS3.LocalFileSyncMetadata.LoadPendingExtractionFiles(localRoot);

        // One profile supplies the bucket and credentials for every file in this pass. With no
        // usable profile, the bucket is empty and the keys are null.
        var profile = ResolveProfileForRoot(localRoot);
        var bucket = profile?.Bucket?.Trim() ?? string.Empty;
        // Backslashes become slashes and outer slashes are trimmed: "\\docs\\x\\" gives "docs/x".
        // Both a blank prefix and one made only of slashes, such as "//", end up null.
        var normalizedPrefix = string.IsNullOrWhiteSpace(prefix) ? null : prefix.Replace('\\', '/').Trim('/');
        normalizedPrefix = string.IsNullOrEmpty(normalizedPrefix) ? null : normalizedPrefix;
        var succeeded = 0;
        var failed = 0;
        var skipped = 0;

        foreach (var bodyPath in pending)
        {
            // Unlike ProcessAsync, cancellation here throws out of the loop, and the summary log
            // is not written.
            token.ThrowIfCancellationRequested();
            var extractionPath = MinIOS3.LocalFileSyncMetadata.GetExtractionPath(bodyPath);
            // A missing local document counts as skipped and records no failure, so the file's
            // pending state is left unchanged.
            if (!File.Exists(extractionPath))
            {
                skipped++;
                Log.Debug("Extraction retry skipped. Reason=DocumentMissing. Extraction={Extraction}", extractionPath);
                continue;
            }

            string documentJson;
            try
            {
                documentJson = await File.ReadAllTextAsync(extractionPath, token).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                failed++;
                RecordExtractionFailure(
                    bodyPath,
                    bucket,
                    Services.Storage.Abstractions.ExtractionMetadataObject.BuildObjectKey(
                        normalizedPrefix,
                        RelativeBodyPath(localRoot, bodyPath)),
                    "document-unreadable");
                continue;
            }

            var relativePath = RelativeBodyPath(localRoot, bodyPath);
            var objectKey = Services.Storage.Abstractions.ExtractionMetadataObject
                .BuildObjectKey(normalizedPrefix, relativePath);
            var outcome = await TryUploadExtractionDocumentAsync(
                    documentJson,
                    bucket,
                    normalizedPrefix,
                    relativePath,
                    profile?.AccessKey,
                    profile?.SecretKey,
                    token)
                .ConfigureAwait(false);
            if (outcome.Success)
            {
                succeeded++;
                MinIOS3.LocalFileSyncMetadata.RecordExtractionUploadSucceeded(bodyPath, _timeProvider.GetUtcNow());
                Log.Debug(
                    "Extraction document retried and uploaded. Bucket={Bucket} Key={Key}",
                    bucket,
                    objectKey);
                continue;
            }

            failed++;
            RecordExtractionFailure(bodyPath, bucket, objectKey, outcome.Reason ?? "unknown");
        }

        // The summary is logged only when there was pending work, so empty passes stay silent.
        if (pending.Count > 0)
        {
            Log.Info(
                "Extraction retry finished. Local={Local} Pending={Pending} Succeeded={Succeeded} Failed={Failed} Skipped={Skipped}",
                localRoot,
                pending.Count,
                succeeded,
                failed,
                skipped);
        }

        return new ExtractionRetrySummary(pending.Count, succeeded, failed, skipped);
    }

    /// <summary>
    /// Persists the failure reason with the current time for the retry pass and logs it. Both the
    /// first upload attempt and the retry pass use this.
    /// </summary>
    private void RecordExtractionFailure(string filePath, string bucket, string objectKey, string reason)
    {
        MinIOS3.LocalFileSyncMetadata.RecordExtractionUploadFailed(filePath, reason, _timeProvider.GetUtcNow());
        Log.Warn(
            "Extraction document upload failed. Bucket={Bucket} Key={Key} Reason={Reason}",
            bucket,
            objectKey,
            reason);
    }

    /// <summary>
    /// Converts every upload exception into a failed outcome named after the exception type.
    /// Cancellation is rethrown only when this call's token was cancelled, so an
    /// OperationCanceledException from anywhere else becomes an ordinary failure.
    /// </summary>
    private async Task<ExtractionDocumentUploadOutcome> TryUploadExtractionDocumentAsync(
        string documentJson,
        string bucket,
        string? prefix,
        string relativePath,
        string? accessKey,
        string? secretKey,
        CancellationToken token)
    {
        try
        {
            var request = new ExtractionDocumentUploadRequest(
                bucket,
                prefix,
                relativePath,
                documentJson,
                accessKey,
                secretKey);
            // The null-forgiving operator relies on both callers returning early when no uploader
            // is configured.
            return await _extractionDocumentUploader!.UploadAsync(request, token)
                .ConfigureAwait(false);
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            throw;
        }
        catch (Exception ex)
        {
            return ExtractionDocumentUploadOutcome.Failed(ex.GetType().Name);
        }
    }

    /// <summary>
    /// Splits the object key into a prefix and a path relative to it. The bucket comes from the
    /// profile, or from the file info when the profile has none. With remotePath "/archive/" and
    /// key "archive/p1/a.dcm", the result is prefix "archive" and path "p1/a.dcm". A key outside
    /// that folder, such as "other/a.dcm", keeps the full key with a null prefix.
    /// </summary>
    private static ExtractionLocation ResolveExtractionLocation(
        Thumbs.PairingFileInfo info,
        ExternalDataProfileSettings? activeProfile,
        string remotePath)
    {
        var bucket = string.IsNullOrWhiteSpace(activeProfile?.Bucket)
            ? (info.Bucket ?? string.Empty).Trim()
            : activeProfile.Bucket.Trim();
        var objectKey = (info.ObjectKey ?? string.Empty).Replace('\\', '/').TrimStart('/');
        var normalizedRemote = (remotePath ?? string.Empty).Replace('\\', '/').Trim('/');
        // The match is case-sensitive and needs the trailing slash, so a key equal to the remote
        // folder itself stays whole.
        if (objectKey.Length > 0 && normalizedRemote.Length > 0 && objectKey.StartsWith(normalizedRemote + "/", StringComparison.Ordinal))
        {
            return new ExtractionLocation(bucket, normalizedRemote, objectKey[(normalizedRemote.Length + 1)..]);
        }

        return new ExtractionLocation(bucket, null, objectKey);
    }

    /// <summary>
    /// A body path outside the root yields ".." segments. If GetRelativePath throws, for example on
    /// an empty root, only the file name is used.
    /// </summary>
    private static string RelativeBodyPath(string localRoot, string bodyPath)
    {
        try
        {
            return Path.GetRelativePath(localRoot, bodyPath).Replace('\\', '/');
        }
        catch (Exception)
        {
            return Path.GetFileName(bodyPath).Replace('\\', '/');
        }
    }

    /// <summary>
    /// Candidates are source-role profiles with a bucket and both keys. A profile whose folder
    /// equals the root after normalization is preferred; otherwise the first candidate is used even
    /// though its folder differs.
    /// </summary>
    private ExternalDataProfileSettings? ResolveProfileForRoot(string localRoot)
    {
        IReadOnlyList<ExternalDataProfileSettings> allProfiles;
        try
        {
            allProfiles = new AppSettings(_appConfig).GetExternalDataProfiles(1000).ToArray();
        }
        catch (Exception ex)
        {
            Log.Warn("Extraction retry profile lookup failed. FailureType={FailureType}", ex.GetType().Name);
            return null;
        }

        var candidates = allProfiles
            .Where(profile => (profile.SyncRole?.Contains("SOURCE", StringComparison.OrdinalIgnoreCase) ?? false)
                && !string.IsNullOrWhiteSpace(profile.Bucket)
                && !string.IsNullOrWhiteSpace(profile.AccessKey)
                && !string.IsNullOrWhiteSpace(profile.SecretKey))
            .ToArray();
        if (candidates.Length == 0)
        {
            return null;
        }

        var normalizedRoot = NormalizeFolder(localRoot);
        // NormalizeFolder output is compared with ordinal string equality, so the comparison is
        // case-sensitive.
        return candidates.FirstOrDefault(profile => NormalizeFolder(profile.Path) == normalizedRoot)
            ?? candidates[0];
    }

    /// <summary>
    /// Returns the full path without trailing separators, so "C:\\data\\" and "C:\\data" compare
    /// equal. If GetFullPath fails, the trimmed raw input is used instead.
    /// </summary>
    private static string NormalizeFolder(string? folder)
    {
        if (string.IsNullOrWhiteSpace(folder))
        {
            return string.Empty;
        }

        try
        {
            return Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
        catch (Exception)
        {
            return folder.Trim().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }

    /// <summary>
    /// Returns true when the profile's pairing filter rules say the file should be skipped. A
    /// profile with no filter rules returns false before any file or JSON access.
    /// </summary>
    private bool ShouldSkipByFilter(
        Thumbs.PairingFileInfo info,
        ExternalDataProfileSettings? activeProfile,
        string envelopeJson)
    {
        var pairing = activeProfile?.Pairing;
        if (pairing?.Rules is null || !pairing.Rules.Any(rule => rule.IsFilter))
        {
            return false;
        }

        DateTime lastWriteUtc;
        try
        {
            // If the timestamp cannot be read, MinValue is used, which turns off the decision
            // cache for this file.
            lastWriteUtc = File.GetLastWriteTimeUtc(info.Filename);
        }
        catch (Exception)
        {
            lastWriteUtc = DateTime.MinValue;
        }

        // Skip decisions are cached per file until the file's size/mtime and the filter
        // rules change, so the steady-state pass does no JSON work at all.
        var policyHash = ComputeFilterPolicyHash(pairing);
        var cacheKeyAvailable = lastWriteUtc != DateTime.MinValue;
        if (cacheKeyAvailable
            && MinIOS3.LocalFileSyncMetadata.TryReadFilterDecision(
                info.Filename,
                info.FileSize,
                lastWriteUtc,
                policyHash,
                out var cachedSkip,
                out var cachedRuleId))
        {
            if (cachedSkip)
            {
                Log.Debug("File skipped by cached pairing filter. Rule={Rule} File={File}", cachedRuleId, info.Filename);
                return true;
            }

            return false;
        }

        PairingFilterEvaluator.FilterDecision decision;
        try
        {
            // Evaluation errors keep the file and are not cached, so the next pass evaluates
            // again.
            decision = PairingFilterEvaluator.Evaluate(pairing, JObject.Parse(envelopeJson));
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "Pairing filter evaluation failed; file kept. File={File}", info.Filename);
            return false;
        }

        // Keep decisions are cached as well as skips, so unchanged files skip evaluation in both
        // cases.
        if (cacheKeyAvailable)
        {
            MinIOS3.LocalFileSyncMetadata.WriteFilterDecision(
                info.Filename,
                info.FileSize,
                lastWriteUtc,
                policyHash,
                decision.ShouldSkip,
                decision.RuleId,
                _timeProvider.GetUtcNow());
        }

        if (decision.ShouldSkip)
        {
            Log.Info("File skipped by pairing filter. Rule={Rule} File={File}", decision.RuleId, info.Filename);
        }

        return decision.ShouldSkip;
    }

    /// <summary>
    /// SHA-256 over the Newtonsoft JSON form of the pairing settings, as 64 uppercase hex
    /// characters. It stays stable only as long as serialization order does.
    /// </summary>
    private static string ComputeFilterPolicyHash(ExternalDataPairingSettings pairing)
    {
        var json = JsonConvert.SerializeObject(pairing);
        return Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(json)));
    }

    /// <summary>
    /// Puts the extractor result under "sourceExtractors" in the existing metadata JSON. Warnings
    /// are tagged with the source name unless it is "combined": source "csv" with warning "bad row"
    /// gives "[csv] bad row".
    /// </summary>
    private static string? MergeSourceMetadata(string? existing, MetadataExtractionResult sourceResult)
    {
        var source = new JObject
        {
            ["identifierCandidates"] = JObject.FromObject(sourceResult.IdentifierCandidates),
            ["metadata"] = JObject.FromObject(sourceResult.Metadata),
            ["warnings"] = JArray.FromObject(sourceResult.SourceName == "combined"
                ? sourceResult.Warnings
                : sourceResult.Warnings.Select(warning => $"[{sourceResult.SourceName}] {warning}"))
        };

        // With no existing metadata, the result holds only the sourceExtractors object.
        if (string.IsNullOrWhiteSpace(existing))
        {
            return new JObject { ["sourceExtractors"] = source }.ToString();
        }

        JObject existingJson;
        try
        {
            existingJson = JObject.Parse(existing!);
        }
        catch
        {
            // Existing text that is not a JSON object, including a JSON array, is kept as a string
            // under "original" rather than lost.
            existingJson = new JObject { ["original"] = existing };
        }

        // When sourceExtractors already exists, warnings are concatenated old-first with
        // duplicates kept. Object values are merged key by key with new values winning, and
        // anything else is replaced. Existing {a:1,b:2} merged with new {b:3} gives {a:1,b:3}.
        if (existingJson["sourceExtractors"] is JObject existingSource)
        {
            // Keep existing keys the new result does not carry, overwrite matching
            // ones and union warnings.
            foreach (var prop in source.Properties())
            {
                if (prop.Name == "warnings" && existingSource[prop.Name] is JArray existingWarnings && prop.Value is JArray newWarnings)
                {
                    existingSource[prop.Name] = new JArray(existingWarnings.Concat(newWarnings));
                    continue;
                }

                if (existingSource[prop.Name] is JObject existingObj && prop.Value is JObject newObj)
                {
                    foreach (var innerProp in newObj.Properties())
                    {
                        existingObj[innerProp.Name] = innerProp.Value.DeepClone();
                    }
                    continue;
                }

                existingSource[prop.Name] = prop.Value.DeepClone();
            }

            return existingJson.ToString();
        }

        // Reached when sourceExtractors is missing or is not an object; in either case it is
        // replaced outright.
        existingJson["sourceExtractors"] = source;
        return existingJson.ToString();
    }

    /// <summary>
    /// Clamps the configured value: null gives 2, 0 or a negative value gives 1, 40 gives 16, and 5
    /// stays 5.
    /// </summary>
    private static int ResolveThumbnailRenderMaxConcurrency(int? configured)
    {
        if (configured is null)
        {
            return DefaultThumbnailRenderMaxConcurrency;
        }

        if (configured < MinThumbnailRenderMaxConcurrency)
        {
            return MinThumbnailRenderMaxConcurrency;
        }

        if (configured > MaxThumbnailRenderMaxConcurrency)
        {
            return MaxThumbnailRenderMaxConcurrency;
        }

        return configured.Value;
    }
}
