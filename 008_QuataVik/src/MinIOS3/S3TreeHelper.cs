/*
 * Builds one level of a folder-like tree from a flat S3 object listing. Only keys under the parent
 * prefix are considered; directory entries contribute their first path segment and plain objects
 * count only when they sit directly under the parent. Directories and files come back as separate
 * arrays sorted case-insensitively, each node with no children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Minio.DataModel;

namespace MinIOS3;

public static class S3TreeHelper
{
    public static async Task<(IReadOnlyList<S3TreeNode> Dirs, IReadOnlyList<S3TreeNode> Files)> BuildLevelAsync(IAsyncEnumerable<Item> items, string parentFullPath)
    {
        if (items is null) throw new ArgumentNullException(nameof(items));

        // Normalises the parent to end in one slash: "a/b" and "a/b/" both give "a/b/", and null
        // or empty gives "", which matches every key.
        var parentPrefix = string.IsNullOrEmpty(parentFullPath)
            ? string.Empty
            : parentFullPath.TrimEnd('/') + "/";

        var dirNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var fileMap = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);

        await foreach (var it in items.ConfigureAwait(false))
        {
            string key = it.Key ?? string.Empty;

            // Prefix matching is case-sensitive, but the sets below merge names that differ only
            // in case.
            if (!key.StartsWith(parentPrefix, StringComparison.Ordinal))
                continue;

            string rest = key[parentPrefix.Length..];
            if (rest.Length == 0)
                continue; // item odpovídající samotnému parentu

            if (it.IsDir)
            {
                // For a directory key "a/b/c/" under "a/b/", rest is "c/" and the name is "c".
                var first = rest.TrimEnd('/').Split('/', 2, StringSplitOptions.RemoveEmptyEntries)[0];
                if (!string.IsNullOrEmpty(first))
                    dirNames.Add(first);
            }
            else
            {
                // A non-directory key such as "a/b/c/y.txt" is skipped here, so files appear only
                // at their own level.
                if (!rest.Contains('/'))
                {
                    var fileName = rest;
                    // Negative sizes are clamped to zero, and if a name repeats, the size last
                    // seen wins.
                    fileMap[fileName] = unchecked((long)Math.Max(0, it.Size));
                }
                // objekty v sub-adresářích nemají v seznamu samostatné položky
            }
        }

        var dirs = dirNames
            .OrderBy(x => x, StringComparer.OrdinalIgnoreCase)
            .Select(d => new S3TreeNode(
                IsDirectory: true,
                Name: d,
                FullPath: string.IsNullOrEmpty(parentFullPath) ? d : parentFullPath.TrimEnd('/') + "/" + d,
                Prefix: string.IsNullOrEmpty(parentFullPath) ? d : parentFullPath.TrimEnd('/') + "/" + d,
                Children: Array.Empty<S3TreeNode>(),
                Size: null))
            .ToArray();

        var files = fileMap
            .OrderBy(kv => kv.Key, StringComparer.OrdinalIgnoreCase)
            .Select(kv => new S3TreeNode(
                IsDirectory: false,
                Name: kv.Key,
                FullPath: string.IsNullOrEmpty(parentFullPath) ? kv.Key : parentFullPath.TrimEnd('/') + "/" + kv.Key,
                Prefix: parentPrefix,
                Children: Array.Empty<S3TreeNode>(),
                Size: kv.Value))
            .ToArray();

        return (dirs, files);
    }
}
