using QuataVik.Services.Abstractions;
using QuataVik.Services.Logging;

namespace QuataVik.Services.Discovery;

/// <summary>
/// Reads a sample of file contents under a directory and reports, for each subfolder,
/// which metadata sources yield identifiers. It never traverses the whole tree.
/// </summary>
/// <remarks>
/// Files directly under the root are sampled first. The walk then moves through the
/// child stores in ordinal order. Each store gets an equal share of the sample budget
/// and is walked breadth-first within that share, so no single store can use up the
/// whole budget.
/// </remarks>
internal sealed class ContentTreeProbe : IContentTreeProbe
{
    public const int MinimumSupportFiles = 2;

    private const int MaxShapeFileNames = 64;

    private readonly IMachineLocationSource source;
    private readonly IMetadataSourceExtractor extractors;

    public ContentTreeProbe(IMachineLocationSource source, IMetadataSourceExtractor extractors)
    {
        this.source = source;
        this.extractors = extractors;
    }

    public async Task<ContentTreeResult> ProbeAsync(
        string root,
        PairingScanSettings? settings = null,
        CancellationToken cancellationToken = default,
        int? sampleLimit = null)
    {
        var warnings = new List<string>();
        if (string.IsNullOrWhiteSpace(root) || !source.DirectoryExists(root))
        {
            warnings.Add($"folder not found: {root ?? "<null>"}");
            return new ContentTreeResult(root ?? string.Empty, 0, [], warnings);
        }

        var limits = PairingScanLimits.Normalize(settings);
        var maxFiles = PairingScanLimits.NormalizeSampleLimit(sampleLimit ?? 200);
        Log.Info($"probe: start root={root} maxFiles={maxFiles} maxDepth={limits.MaxDepth}");
        var buckets = new Dictionary<string, Bucket>(StringComparer.OrdinalIgnoreCase);
        var examined = 0;
        foreach (var file in source.ListFiles(root))
        {
            // Root-level files are counted against the global cap before any store is visited, so
            // a crowded root can leave no budget for the stores.
            if (examined >= maxFiles) break;
            cancellationToken.ThrowIfCancellationRequested();
            examined++;
            await SampleAsync(root, root, file, buckets, warnings, cancellationToken).ConfigureAwait(false);
        }

        // Each child store gets an equal share of the sample budget, so one child can
        // never use up the whole budget.
        var stores = source.ListDirectories(root)
            .OrderBy(static directory => directory, StringComparer.Ordinal)
            .ToArray();
        // With 200 files and 3 stores each store gets 66, and the 2 left over go unused. With more
        // stores than files, every store still gets 1 until the global cap stops the walk, so
        // later stores in ordinal order may get nothing.
        var quotaPerStore = stores.Length == 0 ? maxFiles : Math.Max(1, maxFiles / stores.Length);
        foreach (var childRoot in stores)
        {
            var examinedByStore = 0;
            var pending = new Queue<(string Path, int Depth)>();
            pending.Enqueue((childRoot, Depth: 1));
            // The global cap and the per-store quota are both checked here and inside the file
            // loop, because one folder's listing can run past either.
            while (pending.Count > 0 && examined < maxFiles && examinedByStore < quotaPerStore)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var (path, depth) = pending.Dequeue();
                foreach (var file in source.ListFiles(path))
                {
                    if (examined >= maxFiles || examinedByStore >= quotaPerStore) break;
                    cancellationToken.ThrowIfCancellationRequested();
                    examined++;
                    examinedByStore++;
                    await SampleAsync(root, path, file, buckets, warnings, cancellationToken).ConfigureAwait(false);
                }

                // A MaxDepth of -1 means unlimited. Otherwise subfolders of a folder at MaxDepth
                // are never queued, though that folder's own files are still sampled. The store
                // root counts as depth 1.
                if (limits.MaxDepth != -1 && depth >= limits.MaxDepth) continue;
                foreach (var childDirectory in source.ListDirectories(path))
                    pending.Enqueue((childDirectory, depth + 1));
            }
        }

        // Only folders that had at least one file sampled get a bucket, so empty folders never
        // appear in the result.
        var folders = buckets.Values
            .Select(static bucket => bucket.ToProfile())
            // Typed folders lead, strongest first; folders with nothing carrying an
            // identifier trail in path order.
            .OrderByDescending(static profile => profile.InferredType is not null)
            .ThenByDescending(static profile => profile.Confidence)
            .ThenBy(static profile => profile.RelativePath, StringComparer.Ordinal)
            .ToArray();
        foreach (var folder in folders)
        {
            Log.Info(
                $"probe: folder={folder.RelativePath} files={folder.FilesExamined} extensions={string.Join(",", folder.ExtensionCounts.Select(pair => $"{pair.Key}x{pair.Value}"))} sources={string.Join(",", folder.ExtractorHits.Select(pair => $"{pair.Key}x{pair.Value}"))} patientFiles={folder.PatientBearingFiles} type={folder.InferredType ?? "<none>"} confidence={folder.Confidence:0.00}");
        }

        Log.Info(
            $"probe: done root={root} examined={examined} folders={folders.Length} typed={folders.Count(static folder => folder.InferredType is not null)} warnings={warnings.Count}");
        return new ContentTreeResult(root, examined, folders, warnings)
        {
            PathShape = ShapeOf(folders),
        };
    }

    /// <summary>
    /// Level-by-level file density across the examined folders: how many files and folders
    /// were sampled at each depth below the root.
    /// </summary>
    private static IReadOnlyList<ContentPathLevel> ShapeOf(IReadOnlyList<ContentFolderProfile> folders) =>
        [.. folders
            .Where(folder => folder.FilesExamined > 0)
            .GroupBy(static folder => folder.RelativePath == "."
                ? 0
                : folder.RelativePath.Count(static character => character == '/') + 1)
            .OrderBy(static group => group.Key)
            .Select(static group => new ContentPathLevel(
                group.Key,
                group.Sum(static folder => folder.FilesExamined),
                group.Count()))];

    private async Task SampleAsync(
        string root,
        string folder,
        string file,
        IDictionary<string, Bucket> buckets,
        ICollection<string> warnings,
        CancellationToken cancellationToken)
    {
        // All files from the same folder share one bucket keyed by relative path, and the key
        // ignores case, so folders differing only in case merge.
        var relativePath = RelativePath(root, folder);
        if (!buckets.TryGetValue(relativePath, out var bucket))
        {
            bucket = new Bucket(relativePath, folder);
            buckets[relativePath] = bucket;
        }

        bucket.AddExtension(Path.GetExtension(file));
        bucket.AddFileName(Path.GetFileName(file));

        MetadataExtractionResult? extraction;
        try
        {
            // Content sampling never enables selector requests: probe profiles
            // describe what a source IS, not which fields a specific pairing wants.
            extraction = await extractors.TryExtractAsync(
                file, [], token: cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // One unreadable file must not abort the whole probe.
            warnings.Add($"{Path.GetFileName(file)}: {ex.Message}");
            return;
        }

        // A null extraction still leaves the file counted in the bucket's totals, which lowers its
        // confidence.
        if (extraction is null) return;

        var countedSources = new HashSet<string>(StringComparer.Ordinal);
        var filePatientBearing = false;
        foreach (var (key, value) in extraction.IdentifierCandidates)
        {
            // Blank values are skipped so they never count as a hit for any source.
            if (string.IsNullOrWhiteSpace(value)) continue;
            // Keys are read as "source.field", and the part before the last dot names the source.
            // A key with no dot, or with a leading dot, falls back to the extraction's own source
            // name.
            var dot = key.LastIndexOf('.');
            var sourceName = dot > 0 ? key[..dot] : extraction.SourceName;
            // The combined source aggregates the other sources; counting it would
            // hide which source actually supplied the value.
            if (IsChainSource(sourceName)) continue;
            // Each source counts at most once per file.
            if (!countedSources.Add(sourceName)) continue;
            filePatientBearing |= !IsNameDerived(sourceName);
            // Name-derived sources restate the path a file came from, so they count as
            // sources but never as patient-bearing.
            bucket.AddSource(sourceName, carriesPatient: !IsNameDerived(sourceName), nameDerived: IsNameDerived(sourceName));
        }

        if (filePatientBearing) bucket.AddPatientFile();
    }

    /// <summary>
    /// The combined source that aggregates the other sources.
    /// </summary>
    private static bool IsChainSource(string sourceName) =>
        string.Equals(sourceName, "combined", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Sources that derive identifier values from names (file path, file name,
    /// file signature) instead of reading the file's bytes. They never count as
    /// patient-bearing.
    /// </summary>
    private static bool IsNameDerived(string sourceName) => NameDerivedSources.Contains(
        sourceName,
        StringComparer.OrdinalIgnoreCase);

    private static readonly string[] NameDerivedSources =
    [
        "filepath",
        "filename",
        "file-signature",
        "filesignature",
    ];

    /// <summary>
    /// The root itself maps to ".", which ShapeOf treats as depth 0. Other paths use '/' so depth
    /// can be counted from separators on any platform.
    /// </summary>
    private static string RelativePath(string root, string folder) =>
        string.Equals(folder, root, StringComparison.OrdinalIgnoreCase)
            ? "."
            : Path.GetRelativePath(root, folder).Replace('\\', '/');

    private static readonly FastLog Log = FastLog.For<ContentTreeProbe>();

    // Running totals per folder; flushed into a profile once the walk ends. File names are
    // kept too (capped) for the store-shape classification.
    private sealed class Bucket(string relativePath, string absolutePath)
    {
        private readonly Dictionary<string, int> extensions = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> sources = new(StringComparer.Ordinal);
        private readonly Dictionary<string, int> patientHits = new(StringComparer.Ordinal);
        private readonly List<string> fileNames = [];

        public string RelativePath { get; } = relativePath;

        private string AbsolutePath { get; } = absolutePath;

        private int FilesExamined { get; set; }

        private int patientFiles;

        public void AddPatientFile() => patientFiles++;

        public void AddExtension(string extension)
        {
            // The per-folder file count is kept here, so AddExtension must be called exactly once
            // for each sampled file.
            FilesExamined++;
            // Extensions are lower-cased and a missing one becomes "(none)", so ".DCM" and ".dcm"
            // count together.
            var key = string.IsNullOrWhiteSpace(extension) ? "(none)" : extension.ToLowerInvariant();
            extensions[key] = extensions.TryGetValue(key, out var count) ? count + 1 : 1;
        }

        public void AddSource(string sourceName, bool carriesPatient, bool nameDerived)
        {
            sources[sourceName] = sources.TryGetValue(sourceName, out var all) ? all + 1 : 1;
            // Name-derived sources are recorded in the source totals but never in patient hits.
            if (!carriesPatient || nameDerived) return;
            patientHits[sourceName] = patientHits.TryGetValue(sourceName, out var hits) ? hits + 1 : 1;
        }

        public void AddFileName(string fileName)
        {
            // Only the first 64 names are kept, which bounds memory for the shape classification.
            if (fileNames.Count < MaxShapeFileNames) fileNames.Add(fileName);
        }

        public ContentFolderProfile ToProfile()
        {
            // The source with the most patient hits wins, and ties go to the ordinally smallest
            // name. With no hits, the default pair has a value of 0, so the folder stays untyped.
            var dominant = patientHits
                .OrderByDescending(static pair => pair.Value)
                .ThenBy(static pair => pair.Key, StringComparer.Ordinal)
                .FirstOrDefault();
            // A folder needs at least 2 patient-bearing hits from one source to be typed. For
            // example, 3 hits out of 10 files gives a confidence of 0.30.
            var typed = dominant.Value >= MinimumSupportFiles;
            return new ContentFolderProfile(
                RelativePath,
                FilesExamined,
                new Dictionary<string, int>(extensions),
                new Dictionary<string, int>(sources),
                patientFiles,
                typed ? dominant.Key : null,
                typed && FilesExamined > 0 ? (double)dominant.Value / FilesExamined : 0)
            {
                ShapeHints = StoreShapeClassifier.Classify(
                    AbsolutePath, fileNames, sources.Keys),
            };
        }
    }
}
