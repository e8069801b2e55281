/*
 * Builds the list of relative paths that a full local-to-bucket sync is expected to upload, before
 * that sync starts. The watcher stores this list as its backfill queue snapshot and removes
 * entries as transfers finish. Selection follows the same filter and upload-decision rules as the
 * mirror, but reads only local state, so it makes no bucket calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Storage.Providers.AwsS3;

using MinIOS3;

internal partial class AwsS3StorageProvider
{
    private static string[] BuildManualBackfillQueueSnapshot(
        string localDir,
        bool overwrite,
        string[]? includes,
        string[]? excludes,
        IReadOnlyList<ExternalDataProfileSyncRuleSettings>? syncRules)
    {
        // Baselines are loaded once per call, so each file's decision reads from this preloaded
        // table rather than doing its own lookup.
        var syncBaselines = LocalFileSyncMetadata.LoadBaselinesForRoot(localDir);
        return Directory.EnumerateFiles(localDir, "*", SearchOption.AllDirectories)
            .Select(path =>
            {
                var info = new FileInfo(path);
                // A path that cannot be made relative becomes an empty string and is dropped by
                // the next filter.
                var rel = ToRelativeWatcherPath(localDir, path) ?? string.Empty;
                return new
                {
                    LocalPath = path,
                    RelativePath = rel,
                    LastWriteUtc = new DateTimeOffset(
                        DateTime.SpecifyKind(info.LastWriteTimeUtc, DateTimeKind.Utc)),
                    DateCreatedUtc = new DateTimeOffset(info.CreationTimeUtc),
                    Size = Math.Max(0, info.Length)
                };
            })
            .Where(candidate => candidate.RelativePath.Length > 0)
            .Where(candidate => FileMatch(
                candidate.RelativePath,
                includes,
                excludes,
                syncRules,
                candidate.DateCreatedUtc,
                candidate.Size,
                true))
            .Where(candidate =>
            {
                // The decision is the same offline one the mirror uses. For example, in
                // create-only mode a non-metadata file that already has a baseline is left out.
                var isMetadataJson = IsMetadataJsonRel(candidate.RelativePath);
                var baseline = ResolveSyncBaselineInfo(candidate.LocalPath, isMetadataJson, syncBaselines);
                var decision = ComputeSyncUploadDecision(overwrite, isMetadataJson, candidate.LastWriteUtc, baseline);
                return decision.ShouldUpload;
            })
            .OrderBy(candidate => IsMetadataJsonRel(candidate.RelativePath) ? 1 : 0)
            .ThenBy(candidate => candidate.RelativePath, StringComparer.OrdinalIgnoreCase)
            .Select(candidate => candidate.RelativePath)
            .ToArray();
    }
}
