/*
 * Finds candidate data folders for each vendor in a catalogue on the current machine, going
 * through an injected machine source for every registry, environment, folder-resolution and
 * directory-listing call. For each vendor, the probes for the current platform are turned into
 * root folders, either directly or by a bounded name search. Each root is walked breadth-first,
 * and each folder is scored against the vendor's data markers. Candidates are merged by path so
 * the stronger one is kept. A vendor that uses a server database is asked through the optional
 * resolver at most once per call. The results are then ordered and capped, and warnings are
 * collected in one list that the caller receives.
 */
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Discovery;

/// <summary>
/// Implements the platform-neutral bounded discovery process.
/// </summary>
internal sealed class RvgDataFolderLocator : IRvgDataFolderLocator
{
    /// <summary>
    /// The only route to the machine's state, so every existence check, listing and registry or
    /// environment read in this class can be substituted through it.
    /// </summary>
    private readonly IMachineLocationSource _source;
    /// <summary>
    /// Taken from the catalogue once at construction, and its order is the order in which Discover
    /// emits each vendor's block of candidates.
    /// </summary>
    private readonly IReadOnlyList<RvgVendorDescriptor> _catalog;
    /// <summary>
    /// When this is null, the server database step is skipped for every vendor, whatever the
    /// vendor's UsesServerDatabase setting says.
    /// </summary>
    private readonly IRomexisDataRootResolver? _serverDatabase;
    /// <summary>
    /// The tokens that ExpandTemplate searches for, case-insensitively and in this order; each one
    /// is resolved through the source's ResolveFolder.
    /// </summary>
    private static readonly string[] _placeholderNames =
    [
        "{Home}", "{AppData}", "{LocalAppData}", "{ProgramData}", "{ProgramFiles}",
        "{ProgramFilesX86}", "{PublicDocuments}", "{Documents}", "{Applications}", "{Drive_C}"
    ];

    public RvgDataFolderLocator(IMachineLocationSource source, RvgVendorCatalog catalog,
        IRomexisDataRootResolver? serverDatabase = null)
    {
        _source = source;
        _catalog = catalog.Vendors;
        _serverDatabase = serverDatabase;
    }

    /// <summary>
    /// Cancellation is checked between vendors. Candidates are appended vendor by vendor, and each
    /// block is already sorted and capped. One warnings list is shared across all vendors.
    /// </summary>
    public RvgDataFolderDiscoveryResult Discover(CancellationToken cancellationToken = default)
    {
        var candidates = new List<RvgDataFolderCandidate>();
        var warnings = new List<string>();
        foreach (var vendor in _catalog)
        {
            cancellationToken.ThrowIfCancellationRequested();
            candidates.AddRange(DiscoverForVendor(vendor, warnings, cancellationToken));
        }

        return new RvgDataFolderDiscoveryResult(_source.PlatformKey, candidates, warnings);
    }

    public IReadOnlyList<RvgDataFolderCandidate> DiscoverForVendor(string vendorId,
        CancellationToken cancellationToken = default)
    {
        // Vendor ids match case-insensitively, and with duplicate ids the first descriptor wins.
        // An unknown id yields an empty list rather than an error.
        var vendor = _catalog.FirstOrDefault(item =>
            string.Equals(item.Id, vendorId, StringComparison.OrdinalIgnoreCase));
        // The warnings go into a fresh list that is then discarded, so a caller of this overload
        // never sees them.
        return vendor is null
            ? []
            : DiscoverForVendor(vendor, [], cancellationToken);
    }

    /// <summary>
    /// Returns the distinct folders the catalogue's probes resolve to as search roots,
    /// at most four.
    /// </summary>
    public IReadOnlyList<string> ScanRoots()
    {
        // Unlike Discover, this reads the probes for every platform key, not only the current one,
        // though each root must still exist on this machine.
        const int maxRoots = 4;

        var roots = new List<string>();
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var vendor in _catalog)
        {
            foreach (var probes in vendor.ProbesByPlatform.Values)
            {
                foreach (var probe in probes)
                {
                    foreach (var root in ResolveSearchRoots(probe))
                    {
                        // The cap is checked before each new root is considered, so once four
                        // distinct roots are held the scan ends. Duplicates are compared
                        // case-insensitively.
                        if (roots.Count >= maxRoots)
                        {
                            return roots;
                        }

                        if (seen.Add(root))
                        {
                            roots.Add(root);
                        }
                    }
                }
            }
        }

        return roots;
    }

    private IReadOnlyList<RvgDataFolderCandidate> DiscoverForVendor(
        RvgVendorDescriptor vendor,
        List<string> warnings,
        CancellationToken cancellationToken)
    {
        // A vendor with no probes for this platform produces nothing, and that includes the server
        // database step.
        if (!vendor.ProbesByPlatform.TryGetValue(_source.PlatformKey, out var probes) || probes.Count == 0)
        {
            return [];
        }

        // Keyed by path with an ordinal, case-sensitive comparer, so the same folder reached
        // through paths that differ only in case is kept as two candidates.
        var found = new Dictionary<string, RvgDataFolderCandidate>(StringComparer.Ordinal);
        var application = ApplicationEvidence(vendor);
        // Limits the server lookup to at most one per vendor per call, however many probe roots
        // hold the configuration.
        var serverDatabaseQueried = false;
        // Only the first MaxProbePathsPerVendor probes are used, in catalogue order.
        foreach (var probe in probes.Take(RvgDiscoveryLimits.MaxProbePathsPerVendor))
        {
            cancellationToken.ThrowIfCancellationRequested();
            foreach (var probeRoot in ResolveProbeRoots(probe, vendor, warnings))
            {
                cancellationToken.ThrowIfCancellationRequested();
                foreach (var candidate in InspectRoot(vendor, probe, probeRoot, application, cancellationToken))
                {
                    Merge(found, candidate);
                }

                // A vendor that keeps its data root in a server database is asked once,
                // from the first install folder that holds its server configuration.
                if (vendor.UsesServerDatabase && _serverDatabase is not null &&
                    !serverDatabaseQueried && HoldsServerConfig(vendor, probeRoot.Path))
                {
                    serverDatabaseQueried = true;
                    foreach (var candidate in FromServerDatabase(
                                 vendor, probeRoot.Path, warnings, cancellationToken))
                    {
                        Merge(found, candidate);
                    }
                }
            }
        }

        // Exact matches come first, then candidates with more evidence, then paths in ordinal
        // order, so the output is deterministic before the per-vendor cap applies.
        return found.Values
            .OrderByDescending(candidate => candidate.IsExactMatch)
            .ThenByDescending(candidate => candidate.Evidence.Count)
            .ThenBy(candidate => candidate.Path, StringComparer.Ordinal)
            .Take(RvgDiscoveryLimits.MaxCandidatesPerVendor)
            .ToArray();
    }

    /// <summary>
    /// A candidate replaces the existing one for its path when there is none, when it is exact and
    /// the existing one is not, or when both have the same exactness and the new one has strictly
    /// more evidence. For example, a non-exact candidate with 5 evidence entries is replaced by an
    /// exact one with 3, but an exact one with 4 is kept against a non-exact one with 6. Ties keep
    /// the first.
    /// </summary>
    private static void Merge(IDictionary<string, RvgDataFolderCandidate> candidates, RvgDataFolderCandidate candidate)
    {
        if (!candidates.TryGetValue(candidate.Path, out var existing) ||
            (!existing.IsExactMatch && candidate.IsExactMatch) ||
            (existing.IsExactMatch == candidate.IsExactMatch && candidate.Evidence.Count > existing.Evidence.Count))
        {
            candidates[candidate.Path] = candidate;
        }
    }

    /// <summary>
    /// An ordinary probe resolves to one folder to inspect. A probe that names a
    /// folder to search for instead yields every folder of that name found below the
    /// locations it resolves to, each as a root of its own.
    /// </summary>
    // Realised lazily, so a caller that stops enumerating also stops the search.
    private IEnumerable<ProbeRoot> ResolveProbeRoots(RvgLocationProbe probe, RvgVendorDescriptor vendor,
        List<string> warnings)
    {
        // A non-blank SearchFor takes precedence over the probe's Kind, and the search starts from
        // whatever ResolveSearchRoots makes of the probe.
        if (!string.IsNullOrWhiteSpace(probe.SearchFor))
        {
            foreach (var searchRoot in ResolveSearchRoots(probe))
            {
                foreach (var match in SearchFolders(searchRoot, probe.SearchFor))
                {
                    yield return new ProbeRoot(match, searchRoot);
                }
            }

            // Ends here so that a search probe is never also resolved as an ordinary probe.
            yield break;
        }

        foreach (var path in ResolveProbe(probe, vendor, warnings))
        {
            yield return new ProbeRoot(path, null);
        }
    }

    private IEnumerable<string> ResolveProbe(RvgLocationProbe probe, RvgVendorDescriptor vendor, List<string> warnings)
    {
        // Any kind not listed here resolves to nothing.
        string? raw = probe.Kind switch
        {
            RvgProbeKind.RegistryValue => _source.ReadRegistryValue(probe.Path, probe.ValueName),
            RvgProbeKind.EnvironmentVariable => _source.ReadEnvironment(probe.Path),
            RvgProbeKind.FolderTemplate => ExpandTemplate(probe.Path),
            _ => null
        };
        if (string.IsNullOrWhiteSpace(raw))
        {
            return [];
        }

        // Whitespace is trimmed first and then one pair of quotes is removed, so a value of "
        // "C:\Data"  " becomes C:\Data.
        var normalized = TrimQuotes(raw.Trim());
        if (_source.DirectoryExists(normalized))
        {
            return [normalized];
        }

        // A value that names a file is inspected through its folder.
        var parent = SafeParent(normalized);
        if (parent is not null && _source.DirectoryExists(parent))
        {
            warnings.Add($"{vendor.DisplayName}: probe {probe.Kind} \"{probe.Path}\" points at a file, so its folder was inspected.");
            return [parent];
        }

        return [];
    }

    /// <summary>
    /// Whether the install folder holds the vendor's server configuration file.
    /// A vendor that names no such file is always asked.
    /// </summary>
    private bool HoldsServerConfig(RvgVendorDescriptor vendor, string installPath)
    {
        var relative = vendor.ServerConfigRelativePath;
        if (string.IsNullOrWhiteSpace(relative))
        {
            return true;
        }

        // Both slash styles in the catalogue path are mapped to the platform separator. For
        // example, conf\server.xml under install folder /opt/r is looked for as server.xml in
        // /opt/r/conf, and the file name is compared case-insensitively.
        var normalized = relative.Replace('\\', Path.DirectorySeparatorChar)
            .Replace('/', Path.DirectorySeparatorChar);
        var directory = Path.GetDirectoryName(Path.Combine(installPath, normalized));
        var fileName = Path.GetFileName(normalized);
        return directory is not null && _source.ListFiles(directory)
            .Any(file => string.Equals(Path.GetFileName(file), fileName, StringComparison.OrdinalIgnoreCase));
    }

    private IEnumerable<RvgDataFolderCandidate> FromServerDatabase(
        RvgVendorDescriptor vendor, string installPath, List<string> warnings,
        CancellationToken cancellationToken)
    {
        RomexisDataRootResolution resolution;
        try
        {
            // The async resolver is waited on synchronously. The call sits in its own try because
            // an iterator cannot yield inside a try that has a catch. Any exception, cancellation
            // included, becomes a warning and yields no candidate.
            resolution = _serverDatabase!.ResolveAsync(installPath, cancellationToken)
                .GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            warnings.Add(vendor.DisplayName + ": the server database lookup failed: " + ex.Message);
            yield break;
        }

        // The status text and each resolver warning are prefixed with the vendor's display name so
        // that warnings from different vendors can be told apart.
        if (!string.IsNullOrWhiteSpace(resolution.Status))
        {
            warnings.Add(vendor.DisplayName + ": " + resolution.Status);
        }

        foreach (var warning in resolution.Warnings)
        {
            warnings.Add(vendor.DisplayName + ": " + warning);
        }

        var dataRoot = resolution.DataRoot;
        if (string.IsNullOrWhiteSpace(dataRoot))
        {
            yield break;
        }

        // The data root is passed as both folder and root, so the nested note is never added. Only
        // that one folder's immediate entries are checked; it is not walked.
        var (strength, _, requiredMissing, matched) = MatchMarkers(vendor, dataRoot, dataRoot);
        var evidence = new List<string>
        {
            "database " + (string.IsNullOrWhiteSpace(resolution.DatabaseUrl)
                ? "Romexis server" : resolution.DatabaseUrl),
            "install path " + installPath,
            "RBA_Server_Param_S param_number = 1 -> " + dataRoot
        };
        evidence.AddRange(matched);
        if (strength == 0)
        {
            evidence.Add("the stored folder did not match this vendor's markers");
        }

        // Exactness here needs at least one marker of any kind and no required marker missing.
        // InspectRoot differs: it needs at least one required marker matched, so a vendor with
        // only optional markers can be exact here but never there.
        var isExactMatch = strength > 0 && requiredMissing == 0;
        yield return new RvgDataFolderCandidate(
            vendor.Id, vendor.DisplayName, dataRoot, isExactMatch, evidence.Take(RvgDiscoveryLimits.MaxEvidenceEntries).ToArray(),
            vendor.DataFormatNotes);
    }

    /// <summary>
    /// Computed once per vendor and appended to every candidate that InspectRoot produces. A
    /// template without any placeholder expands to null and is skipped.
    /// </summary>
    private IReadOnlyList<string> ApplicationEvidence(RvgVendorDescriptor vendor)
    {
        var evidence = new List<string>();
        foreach (var template in vendor.ApplicationFolderTemplates)
        {
            var folder = ExpandTemplate(template);
            if (folder is not null && _source.DirectoryExists(folder))
            {
                evidence.Add("application folder present: " + folder);
            }
        }

        return evidence;
    }

    private IEnumerable<string> ResolveSearchRoots(RvgLocationProbe probe)
    {
        // Unlike ResolveProbe, every other kind falls back to template expansion, so a
        // folder-search probe whose path is a template still resolves.
        string? raw = probe.Kind switch
        {
            RvgProbeKind.RegistryValue => _source.ReadRegistryValue(probe.Path, probe.ValueName),
            RvgProbeKind.EnvironmentVariable => _source.ReadEnvironment(probe.Path),
            _ => ExpandTemplate(probe.Path)
        };
        if (string.IsNullOrWhiteSpace(raw))
        {
            yield break;
        }

        // There is no parent fallback here: a value that is not an existing folder after
        // drive-letter conversion yields no root.
        var normalized = AsSearchRoot(TrimQuotes(raw.Trim()));
        if (normalized is not null && _source.DirectoryExists(normalized))
        {
            yield return normalized;
        }
    }

    /// <summary>
    /// A bare drive letter ("D" or "D:") becomes the root of that drive; any other
    /// value is returned unchanged so the existence check can refuse it.
    /// </summary>
    private static string AsSearchRoot(string value)
    {
        // For example, "d" and "D:" become "d:\" and "D:\" when the separator is a backslash.
        // Values such as "DE", "1:" or "D:\x" pass through unchanged.
        return value.Length is 1 or 2 && char.IsLetter(value[0]) &&
            (value.Length == 1 || value[1] == ':')
                ? $"{value[0]}:{Path.DirectorySeparatorChar}"
                : value;
    }

    /// <summary>
    /// Finds directories with an exact name beneath a place the vendor is known to
    /// put them.
    ///
    /// Breadth-first and bounded: at most 2048 directories examined, and no
    /// descent past four levels below the root. Symbolic links and junctions are
    /// listed but never followed, so a self-referential link cannot trap the walk.
    /// </summary>
    private IEnumerable<string> SearchFolders(string root, string folderName)
    {
        // Counts folders taken from the queue, not matches, so a wide tree exhausts the budget
        // even when nothing matches.
        var examined = 0;
        var pending = new Queue<(string Folder, int Depth)>();
        pending.Enqueue((root, 0));
        while (pending.Count > 0)
        {
            var (folder, depth) = pending.Dequeue();
            // The check comes after dequeuing, so the folder that exceeds the limit is not listed
            // at all.
            if (++examined > RvgDiscoveryLimits.MaxSearchFoldersExaminedPerProbe)
            {
                yield break;
            }

            // Matches at this level are reported before anything below it.
            var matches = _source.ListDirectories(folder)
                .Where(child => string.Equals(
                    Path.GetFileName(child.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)),
                    folderName, StringComparison.OrdinalIgnoreCase))
                .OrderBy(child => child, StringComparer.Ordinal)
                .ToArray();
            foreach (var match in matches)
            {
                yield return match;
            }

            if (depth < RvgDiscoveryLimits.MaxSearchDepthBelowSearchRoot)
            {
                // Each folder is listed a second time here for descent. Matched folders are
                // enqueued too, so a same-named folder nested inside a match can also be reported.
                // This listing is not capped by MaxDirectoryEntriesRead.
                foreach (var child in _source.ListDirectories(folder))
                {
                    if (!IsDirectoryLink(child))
                    {
                        pending.Enqueue((child, depth + 1));
                    }
                }
            }
        }
    }

    private IEnumerable<RvgDataFolderCandidate> InspectRoot(RvgVendorDescriptor vendor,
        RvgLocationProbe probe,
        ProbeRoot root,
        IReadOnlyList<string> applicationEvidence,
        CancellationToken cancellationToken)
    {
        var inspected = 0;
        // Walk is lazy, so leaving this loop early also stops further directory listing.
        foreach (var (folder, depth) in Walk(root.Path, cancellationToken))
        {
            // Every walked folder counts toward the cap, including folders that are skipped below.
            if (++inspected > RvgDiscoveryLimits.MaxFoldersExaminedPerCandidate)
            {
                yield break;
            }

            var (strength, requiredMatched, requiredMissing, matched) = MatchMarkers(vendor, folder, root.Path);

            // A folder found by a vendor root search stands on its own, markers or not;
            // the folders below it are not reported for such a probe.
            var searched = probe.Kind == RvgProbeKind.VendorRootFolderSearch;
            // For ordinary probes, folders matching no marker are skipped. For a vendor root
            // search, only the root itself at depth 0 is reported, even with zero markers.
            if ((strength == 0 && !searched) || (searched && depth > 0))
            {
                continue;
            }

            // A vendor whose markers are all optional never produces an exact match from this
            // path.
            var isExactMatch = requiredMissing == 0 && requiredMatched > 0;
            var evidence = new List<string>
            {
                $"probe {probe.Kind} \"{probe.Path}\"",
                root.SearchedFrom is null
                    ? "at the probed folder"
                    : "found by searching \"" + probe.SearchFor + "\" below " + root.SearchedFrom
            };
            if (depth > 0)
            {
                // For example, root /a and folder /a/b/c give "b/c".
                evidence.Add("at " + RelativeTo(root.Path, folder) + " below the probed folder");
            }
            evidence.AddRange(matched);
            evidence.AddRange(applicationEvidence);

            yield return new RvgDataFolderCandidate(
                vendor.Id,
                vendor.DisplayName,
                folder,
                isExactMatch,
                evidence.Take(RvgDiscoveryLimits.MaxEvidenceEntries).ToArray(),
                vendor.DataFormatNotes);

            // Because the walk is breadth-first, the first exact match is the shallowest one.
            // Inspection of this root stops there, after any non-exact hits already yielded before
            // it.
            if (isExactMatch)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Strength counts every present marker, required or not. For example, with required directory
    /// Images, optional extension dcm and required file db.ini, a folder holding Images and .dcm
    /// files but no db.ini gives strength 2, one required matched and one required missing, so it
    /// is not exact.
    /// </summary>
    private (int Strength, int RequiredMatched, int RequiredMissing, IReadOnlyList<string> Matched) MatchMarkers(
        RvgVendorDescriptor vendor,
        string folder,
        string candidateRoot)
    {
        var strength = 0;
        var requiredMatched = 0;
        var requiredMissing = 0;
        var matched = new List<string>();

        // Each listing is read once for all markers.
        var directories = _source.ListDirectories(folder);
        var files = _source.ListFiles(folder);
        foreach (var marker in vendor.DataMarkers)
        {
            bool present = marker.Kind switch
            {
                RvgMarkerKind.Directory => directories.Any(entry => string.Equals(Path.GetFileName(entry),
                    marker.Pattern, StringComparison.OrdinalIgnoreCase)),
                RvgMarkerKind.File => files.Any(entry => string.Equals(Path.GetFileName(entry),
                    marker.Pattern, StringComparison.OrdinalIgnoreCase)),
                RvgMarkerKind.FileExtension => files.Any(entry => string.Equals(Path.GetExtension(entry),
                    NormalizeExtension(marker.Pattern), StringComparison.OrdinalIgnoreCase)),
                _ => false
            };
            if (present)
            {
                strength++;
                if (marker.Required)
                {
                    requiredMatched++;
                }
                matched.Add($"marker {marker.Kind} \"{marker.Pattern}\"");
            }
            else if (marker.Required)
            {
                requiredMissing++;
            }
        }

        // A folder below the candidate root is noted as nested.
        if (folder != candidateRoot)
        {
            matched.Add("nested below the candidate root");
        }

        return (strength, requiredMatched, requiredMissing, matched);
    }

    private static string NormalizeExtension(string extension) =>
        extension.StartsWith('.') ? extension : "." + extension;

    private static bool IsDirectoryLink(string path)
    {
        try
        {
            // A non-null LinkTarget marks a symbolic link or junction. Any error while checking
            // also counts as a link, so an entry that cannot be examined is never descended into.
            return new DirectoryInfo(path).LinkTarget is not null;
        }
        catch (Exception)
        {
            return true;
        }
    }

    private IEnumerable<(string Folder, int Depth)> Walk(string root,
        CancellationToken cancellationToken)
    {
        // Breadth-first and bounded: a registry or policy value can name something
        // far broader than a data folder, and this scan must return in interactive time.
        var pending = new Queue<(string Folder, int Depth)>();
        pending.Enqueue((root, 0));
        while (pending.Count > 0)
        {
            // Cancellation is checked once per dequeued folder, before that folder is yielded.
            cancellationToken.ThrowIfCancellationRequested();
            var (folder, depth) = pending.Dequeue();
            yield return (folder, depth);
            // Folders at the level limit are still yielded, but their children are never listed.
            // Each listing is cut to MaxDirectoryEntriesRead entries in the order the source
            // returns them.
            if (depth >= RvgDiscoveryLimits.MaxSubfolderLevelsBelowCandidate)
            {
                continue;
            }

            foreach (var child in _source.ListDirectories(folder).Take(RvgDiscoveryLimits.MaxDirectoryEntriesRead))
            {
                if (!IsDirectoryLink(child))
                {
                    pending.Enqueue((child, depth + 1));
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the template holds no placeholder, so a literal path is refused, or when
    /// any placeholder it holds resolves blank. For example, "{Home}/x" with Home as /u gives
    /// "/u/x", while "{Home}/{Documents}" with a blank Documents value gives null.
    /// </summary>
    private string? ExpandTemplate(string template)
    {
        var expanded = template;
        var resolvedAny = false;
        foreach (var placeholder in _placeholderNames)
        {
            if (!expanded.Contains(placeholder, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            var value = _source.ResolveFolder(placeholder);
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            expanded = expanded.Replace(placeholder, value, StringComparison.OrdinalIgnoreCase);
            resolvedAny = true;
        }

        return resolvedAny ? expanded : null;
    }

    private static string? SafeParent(string path)
    {
        try
        {
            // Any exception from parsing becomes null, so ResolveProbe drops a malformed value
            // instead of failing the whole discovery.
            return Path.GetDirectoryName(path);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Removes one pair of surrounding double quotes; a quote inside the value is kept.
    /// </summary>
    private static string TrimQuotes(string value) =>
        value.Length >= 2 && value[0] == '"' && value[^1] == '"' ? value[1..^1] : value;

    /// <summary>
    /// Backslashes are turned into forward slashes, so evidence text looks the same on every
    /// platform.
    /// </summary>
    private static string RelativeTo(string root, string folder) =>
        Path.GetRelativePath(root, folder).Replace('\\', '/');

    /// <summary>
    /// Carries the search origin alongside the folder a probe resolved, so the
    /// candidate can say where it was found. Null for an ordinary probe.
    /// </summary>
    private readonly record struct ProbeRoot(string Path, string? SearchedFrom);
}
