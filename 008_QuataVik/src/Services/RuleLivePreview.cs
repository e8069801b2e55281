namespace QuataVik.Services;

/// <summary>A pattern-qualifying path (or sighting) that actually produced the extracted value.</summary>
/// <param name="SignalKey">The fixed metadata key (e.g. <c>patientId</c>).</param>
/// <param name="ScopePath">Normalized folder path that produced a value, or null when no common folder applies.</param>
/// <param name="FilesWithValue">How many scanned files produced this exact value at that path.</param>
/// <param name="FilesScanned">How many metadata-eligible files were examined in total.</param>
internal sealed record ScopedSignal(
    string SignalKey,
    string? ScopePath,
    int FilesWithValue,
    int FilesScanned);

/// <summary>Pure scope-collapsing logic for the Rule Studio live preview—no UI or filesystem dependency.</summary>
internal static class RuleScopeTree
{
    /// <summary>
    /// Groups matched sightings by distinct value and collapses their normalized directory paths to the deepest
    /// common ancestor, so a root-level hit or files under disjoint subtrees surface with <c>ScopePath = null</c>.
    /// </summary>
    internal static IReadOnlyList<ScopedSignal> Collapse(
        IEnumerable<(string signalKey, string scopePath, int filesWithValue, int filesScanned)> observations)
    {
        var grouped = new Dictionary<string, List<(string path, int filesWithValue, int filesScanned)>>(
            StringComparer.Ordinal);

        foreach (var (signalKey, scopePath, filesWithValue, filesScanned) in observations)
        {
            if (filesWithValue <= 0)
            {
                continue;
            }

            if (!grouped.TryGetValue(signalKey, out var sightings))
            {
                sightings = new List<(string path, int filesWithValue, int filesScanned)>();
                grouped[signalKey] = sightings;
            }

            sightings.Add((NormalizePath(scopePath), filesWithValue, filesScanned));
        }

        return grouped.OrderBy(entry => entry.Key, StringComparer.Ordinal)
            .Select(entry =>
            {
                var sightings = entry.Value;
                var commonScope = CommonScope(sightings.Select(s => s.path).ToList());
                var scopePath = commonScope.Length == 0 ? (string?)null : commonScope;

                return new ScopedSignal(
                    entry.Key,
                    scopePath,
                    sightings.Sum(s => s.filesWithValue),
                    sightings.Sum(s => s.filesScanned));
            })
            .ToArray();
    }

    /// <summary>
    /// Returns the shared leading folder segments, compared ignoring case, or empty when a path is
    /// the root or no segment is shared.
    /// </summary>
    private static string CommonScope(IReadOnlyList<string> paths)
    {
        // A root-level path makes the result empty even when the other paths share a prefix.
        var containsRoot = paths.Any(path => path.Length == 0);
        var nonRootPaths = paths.Where(path => path.Length > 0)
            .Select(path => path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            .ToList();

        // Only root paths: no common folder.
        if (nonRootPaths.Count == 0)
        {
            return string.Empty;
        }

        var shared = new List<string>();
        // Bounded by the shortest path so every index is valid in every path.
        for (var index = 0; index < nonRootPaths.Min(parts => parts.Length); index++)
        {
            // The first path's casing is kept for the result.
            var candidate = nonRootPaths[0][index];
            if (nonRootPaths.Any(parts => !string.Equals(parts[index], candidate, StringComparison.OrdinalIgnoreCase)))
            {
                break;
            }

            shared.Add(candidate);
        }

        // E.g. "a/b/c" and "a/b/d" give "a/b"; "a/x" and "b/y" give empty.
        if (shared.Count == 0 || containsRoot)
        {
            return string.Empty;
        }

        return string.Join('/', shared);
    }

    private static string NormalizePath(string path)
    {
        // Backslashes become slashes and edge slashes go, so "\a\b\" becomes "a/b".
        return path.Replace('\\', '/').Trim('/');
    }
}
