/*
 * Collects metadata about one file from its path, its folder and the filesystem, and reports
 * problems as warnings in the result rather than as exceptions, except cancellation. The
 * constructor checks the configured JSON sidecar selectors and groups their parsed pointers by
 * lower-cased extension. The settings-based TryExtractAsync turns the caller's selectors into a
 * fresh extractor and hands off to the path-based overload. That overload records the path parts
 * and scans the file's folder once for a sister file and for matching sidecars. It then reads
 * scalar values from a single sidecar, adds file times and size, and walks up the ancestor folders
 * to find a PersonalId identifier.
 */
using System.Globalization;
using System.IO;
using System.Text.Json;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Pairs a single extension such as ".json" with one JSON Pointer to read from sidecar files that
/// have that extension.
/// </summary>
internal sealed record JsonSidecarSelector(string Extension, string JsonPointer);

internal sealed class FileNamePathMetadataSourceExtractor : IMetadataSourceExtractor
{
    /// <summary>
    /// The cap applies to raw bytes before parsing, so an oversized sidecar is rejected without
    /// being parsed.
    /// </summary>
    internal const int MaxJsonSidecarRawBytes = 131_072;
    /// <summary>
    /// Passed as JsonDocumentOptions.MaxDepth, so deeper documents make JsonDocument.Parse throw a
    /// JsonException, which becomes a warning.
    /// </summary>
    private const int MaxJsonSidecarDepth = 8;
    /// <summary>
    /// Counts the file's own folder as the first one examined, so at most five parents above it are
    /// checked.
    /// </summary>
    private const int MaxAncestorFoldersExamined = 6;
    /// <summary>
    /// Lists the files of a directory; the public constructor uses Directory.EnumerateFiles, and
    /// the other constructors accept a substitute.
    /// </summary>
    private readonly Func<string, IEnumerable<string>> _enumerateFiles;
    /// <summary>
    /// Keys are lower-cased extensions with case-insensitive lookup, so a candidate named "a.JSON"
    /// still finds the ".json" entry.
    /// </summary>
    private readonly IReadOnlyDictionary<string, ConfiguredJsonSidecar> _jsonSidecars;

    public FileNamePathMetadataSourceExtractor()
        : this(Directory.EnumerateFiles, Array.Empty<JsonSidecarSelector>())
    {
    }

    internal FileNamePathMetadataSourceExtractor(Func<string, IEnumerable<string>> enumerateFiles)
        : this(enumerateFiles, Array.Empty<JsonSidecarSelector>())
    {
    }

    internal FileNamePathMetadataSourceExtractor(
        Func<string, IEnumerable<string>> enumerateFiles,
        IEnumerable<JsonSidecarSelector> jsonSidecars)
    {
        _enumerateFiles = enumerateFiles;
        var grouped = new Dictionary<string, Dictionary<string, ConfiguredJsonSidecarPointer>>(StringComparer.OrdinalIgnoreCase);
        foreach (var selector in jsonSidecars)
        {
            // Accepts only a dot followed by one non-empty segment with no further dots, slashes
            // or whitespace: ".json" passes, while "json", ".", ".tar.gz" and "./x" throw.
            if (string.IsNullOrWhiteSpace(selector.Extension) || selector.Extension[0] != '.' ||
                selector.Extension.Length == 1 || selector.Extension.Contains('/') || selector.Extension.Contains('\\') ||
                selector.Extension[1..].Contains('.') || selector.Extension.Any(char.IsWhiteSpace))
            {
                throw new ArgumentException("JSON sidecar extensions must be a single extension.", nameof(jsonSidecars));
            }
            // An empty pointer is valid and selects the document root.
            if (selector.JsonPointer == null || !TryParseJsonPointer(selector.JsonPointer, out var pointerTokens))
            {
                throw new ArgumentException("JSON sidecar selectors require one valid JSON Pointer.", nameof(jsonSidecars));
            }
            var extension = selector.Extension.ToLowerInvariant();
            if (!grouped.TryGetValue(extension, out var pointers))
            {
                pointers = new Dictionary<string, ConfiguredJsonSidecarPointer>(StringComparer.Ordinal);
                grouped.Add(extension, pointers);
            }
            // TryAdd keeps the first copy of a pointer that is repeated for the same extension, so
            // duplicates give one output entry.
            pointers.TryAdd(selector.JsonPointer, new ConfiguredJsonSidecarPointer(selector.JsonPointer, pointerTokens));
        }
        // Pointers are sorted ordinally, so the order of JsonSidecarScalars stays the same
        // whatever order the configuration uses.
        _jsonSidecars = grouped.ToDictionary(
            pair => pair.Key,
            pair => new ConfiguredJsonSidecar(pair.Key, pair.Value.Values.OrderBy(selector => selector.JsonPointer, StringComparer.Ordinal).ToArray()),
            StringComparer.OrdinalIgnoreCase);
    }

    public int Order => 30;

    /// <summary>
    /// The collection expression is rebuilt on every read, so each caller gets a new list and new
    /// JObject instances.
    /// </summary>
    public IReadOnlyList<PairingIdentityField> IdentityFields =>
    [
        new PairingIdentityField(
            "personal-id-candidate",
            "PersonalId",
            "PersonalId",
            PairingSignalTier.ExtractedCandidate,
            new Newtonsoft.Json.Linq.JObject { ["kind"] = "identifierCandidate", ["field"] = "PersonalId" },
            "Several file types in this folder resolve the same birth-number candidate, so the patient can be matched from whichever file the rule sees."),
        new PairingIdentityField(
            "id-external-candidate",
            "IdExternal",
            "IdExternal",
            PairingSignalTier.ExtractedCandidate,
            new Newtonsoft.Json.Linq.JObject { ["kind"] = "identifierCandidate", ["field"] = "IdExternal" },
            "Files in this folder resolve an external practice identifier, which can be matched against the client's external id."),
    ];

    public string SourceName => "filepath";

    public Task<MetadataExtractionResult> TryExtractAsync(
        string fileName,
        IReadOnlyList<ExternalDataPairingV2SelectorSettings> sidecarSelectors,
        CancellationToken token)
    {
        // Keeps only selectors whose kind is "sidecar" and whose parser is "json", compared
        // case-insensitively, and that have both an extension and a pointer. Any other selectors
        // are dropped without a warning.
        var selectors = sidecarSelectors
            .Where(selector =>
                selector.Kind.Equals("sidecar", StringComparison.OrdinalIgnoreCase) &&
                string.Equals(selector.Parser, "json", StringComparison.OrdinalIgnoreCase) &&
                selector.Extension is not null && selector.JsonPointer is not null)
            .Select(selector => new JsonSidecarSelector(selector.Extension!, selector.JsonPointer!))
            .ToArray();
        // The instance's own configured sidecars are not used here. A kept selector with a
        // malformed extension or pointer makes the constructor throw an ArgumentException from
        // this call.
        return new FileNamePathMetadataSourceExtractor(_enumerateFiles, selectors).TryExtractAsync(fileName, token);
    }

    public async Task<MetadataExtractionResult> TryExtractAsync(string fileName, CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        var warnings = new List<string>();
        var identifiers = new Dictionary<string, string>(StringComparer.Ordinal);
        var metadata = new Dictionary<string, object?>(StringComparer.Ordinal);

        // A blank path returns at once with this one warning and empty identifiers and metadata.
        if (string.IsNullOrWhiteSpace(fileName))
        {
            warnings.Add("File path is empty.");
            return new MetadataExtractionResult(SourceName, identifiers, metadata, warnings);
        }

        var fullPath = fileName;
        var dir = Path.GetDirectoryName(fullPath);
        var fileNameOnly = Path.GetFileName(fullPath);
        var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fullPath);
        var extension = Path.GetExtension(fullPath);

        metadata["fileName"] = fileNameOnly;
        metadata["fileNameWithoutExtension"] = fileNameWithoutExtension;
        metadata["extension"] = extension;
        metadata["fullPath"] = fullPath;
        metadata["directoryName"] = dir;
        // DirectoryInfo.Name gives the last segment of the directory, for example "scans" for
        // "/data/1234/scans".
        metadata["parentFolderName"] = string.IsNullOrWhiteSpace(dir)
            ? null
            : new DirectoryInfo(dir).Name;

        // Both parts are required. For ".gitignore" the name without extension is empty, so no
        // folder scan happens.
        if (!string.IsNullOrWhiteSpace(dir) && !string.IsNullOrWhiteSpace(fileNameWithoutExtension))
        {
            string? sisterPath = null;
            var jsonSidecarPaths = new HashSet<string>(StringComparer.Ordinal);
            try
            {
                if (Directory.Exists(dir))
                {
                    foreach (var candidate in _enumerateFiles(dir))
                    {
                        token.ThrowIfCancellationRequested();
                        var candidateName = Path.GetFileNameWithoutExtension(candidate);
                        // A sister shares the base name, compared case-insensitively, but is not
                        // the file itself. Among several, the ordinally smallest file name wins,
                        // so the result does not depend on enumeration order. For "a.pdf" beside
                        // "a.json" and "a.TXT", "a.TXT" wins because 'T' sorts before 'j'.
                        if (string.Equals(candidateName, fileNameWithoutExtension, StringComparison.OrdinalIgnoreCase) &&
                            !string.Equals(Path.GetFileName(candidate), fileNameOnly, StringComparison.OrdinalIgnoreCase) &&
                            (sisterPath is null || string.CompareOrdinal(
                                Path.GetFileName(candidate), Path.GetFileName(sisterPath)) < 0))
                            sisterPath = candidate;
                        // Sidecars need an exact-case base name, but the extension check uses the
                        // case-insensitive dictionary, so "a.JSON" matches a ".json" selector.
                        if (string.Equals(candidateName, fileNameWithoutExtension, StringComparison.Ordinal) &&
                            !string.Equals(Path.GetFileName(candidate), fileNameOnly, StringComparison.OrdinalIgnoreCase) &&
                            _jsonSidecars.ContainsKey(Path.GetExtension(candidate)))
                            jsonSidecarPaths.Add(candidate);
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                throw;
            }
            catch
            {
                // Sister folder access is metadata-only and must not block warning emission for the source file.
            }

            // Metadata is read only when exactly one sidecar matches. With both "a.json" and
            // "a.meta" configured and present, only the warning is added.
            if (jsonSidecarPaths.Count == 1)
            {
                var path = jsonSidecarPaths.Single();
                // Indexing with the raw extension works because the dictionary compares keys
                // case-insensitively.
                await AddJsonSidecarScalarsAsync(path, _jsonSidecars[Path.GetExtension(path)], metadata, warnings, token);
            }
            else if (jsonSidecarPaths.Count > 1)
            {
                warnings.Add("Multiple configured JSON sidecars matched; metadata omitted.");
            }

            if (sisterPath is not null)
            {
                metadata["SisterFileName"] = Path.GetFileName(sisterPath);
                metadata["SisterFileExtension"] = Path.GetExtension(sisterPath);
                metadata["SisterFileBaseName"] = Path.GetFileNameWithoutExtension(sisterPath);
            }
        }

        // Runs even when the folder scan was skipped or failed, so a missing file is still
        // reported.
        try
        {
            var info = new FileInfo(fullPath);
            if (info.Exists)
            {
                // The "O" format gives a round-trippable ISO 8601 UTC timestamp that does not
                // depend on the current culture.
                metadata["FileCreatedUtc"] = info.CreationTimeUtc.ToString("O", CultureInfo.InvariantCulture);
                metadata["FileModifiedUtc"] = info.LastWriteTimeUtc.ToString("O", CultureInfo.InvariantCulture);
                metadata["FileSizeBytes"] = info.Length;
            }
            else
            {
                warnings.Add("File does not exist; filesystem metadata unavailable.");
            }
        }
        catch (Exception)
        {
            // The exception text is not copied into the warning.
            warnings.Add("Filesystem metadata unavailable; details redacted.");
        }

        // Uses the directory from the path itself, so this step does not depend on the folder scan
        // or on the file existing.
        var birthNumberFolder = FindBirthNumberFolder(dir);
        if (birthNumberFolder is not null)
        {
            identifiers["PersonalId"] = birthNumberFolder;
            metadata["patientBirthNumberFolder"] = birthNumberFolder;
        }

        return new MetadataExtractionResult(SourceName, identifiers, metadata, warnings);
    }

    /// <summary>
    /// Walks upward from the file's directory and returns the nearest folder name that
    /// BirthNumberShape.Looks accepts. For "/data/1234/scans" it tests "scans", then "1234", and so
    /// on, up to six names or the root.
    /// </summary>
    private static string? FindBirthNumberFolder(string? directory)
    {
        if (string.IsNullOrWhiteSpace(directory))
            return null;
        var current = directory;
        for (var i = 0; i < MaxAncestorFoldersExamined && !string.IsNullOrWhiteSpace(current); i++)
        {
            // Trailing separators are trimmed first because Path.GetFileName returns an empty name
            // for a path ending in a separator.
            var name = Path.GetFileName(current.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            if (BirthNumberShape.Looks(name))
                return name;
            current = Path.GetDirectoryName(current);
        }
        return null;
    }

    private static async Task AddJsonSidecarScalarsAsync(
        string sidecarPath,
        ConfiguredJsonSidecar sidecar,
        IDictionary<string, object?> metadata,
        ICollection<string> warnings,
        CancellationToken token)
    {
        // The buffer is one byte longer than the limit, so filling it shows the file is larger
        // than 131,072 bytes without reading the rest.
        var bytes = new byte[MaxJsonSidecarRawBytes + 1];
        var bytesRead = 0;
        try
        {
            await using var stream = new FileStream(sidecarPath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.Asynchronous | FileOptions.SequentialScan);
            while (bytesRead < bytes.Length)
            {
                // ReadAsync may return fewer bytes than asked for, so the loop keeps going until
                // the buffer is full or the stream ends.
                var read = await stream.ReadAsync(bytes.AsMemory(bytesRead), token);
                if (read == 0)
                    break;
                bytesRead += read;
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            warnings.Add("JSON sidecar could not be read; details redacted.");
            return;
        }
        if (bytesRead > MaxJsonSidecarRawBytes)
        {
            warnings.Add("JSON sidecar exceeds the raw-byte limit; metadata omitted.");
            return;
        }

        try
        {
            using var document = JsonDocument.Parse(
                bytes.AsMemory(0, bytesRead),
                new JsonDocumentOptions { MaxDepth = MaxJsonSidecarDepth });
            var scalars = new List<Dictionary<string, object?>>();
            var missingFields = false;
            // Every configured pointer is tried. Pointers that fail set one shared warning, and
            // the pointers that succeed are still recorded.
            foreach (var selector in sidecar.Selectors)
            {
                if (!TryGetScalar(document.RootElement, selector.PointerTokens, out var value))
                {
                    missingFields = true;
                    continue;
                }
                scalars.Add(new Dictionary<string, object?>(StringComparer.Ordinal)
                {
                    ["extension"] = sidecar.Extension,
                    ["jsonPointer"] = selector.JsonPointer,
                    ["value"] = value,
                });
            }
            if (missingFields)
                warnings.Add("JSON sidecar pointer did not resolve to one scalar value.");
            // The key is written only when at least one pointer resolved, so its absence means no
            // values were found.
            if (scalars.Count > 0)
                metadata["JsonSidecarScalars"] = scalars;
        }
        catch (JsonException)
        {
            warnings.Add("JSON sidecar is malformed or exceeds the depth limit; details redacted.");
        }
    }

    private sealed record ConfiguredJsonSidecar(string Extension, ConfiguredJsonSidecarPointer[] Selectors);
    private sealed record ConfiguredJsonSidecarPointer(string JsonPointer, string[] PointerTokens);

    /// <summary>
    /// Follows the pointer tokens from the root and succeeds only on a string, number, boolean or
    /// null. A null leaf succeeds and leaves the scalar as null.
    /// </summary>
    private static bool TryGetScalar(JsonElement element, string[] pointerTokens, out object? scalar)
    {
        scalar = null;
        foreach (var token in pointerTokens)
        {
            if (element.ValueKind == JsonValueKind.Object)
            {
                var matches = 0;
                var value = default(JsonElement);
                // Every property is counted instead of stopping at the first match, so an object
                // with a repeated key fails rather than picking one copy.
                foreach (var property in element.EnumerateObject())
                {
                    if (!string.Equals(property.Name, token, StringComparison.Ordinal))
                        continue;
                    matches++;
                    value = property.Value;
                }
                if (matches != 1)
                    return false;
                element = value;
                continue;
            }
            if (element.ValueKind != JsonValueKind.Array)
                return false;
            // Array tokens must be plain decimal indexes with no leading zeros and no sign. "0"
            // and "12" pass, while "01", "-" and "-1" fail, as does any index past the end.
            if (token.Length == 0 || (token.Length > 1 && token[0] == '0') ||
                !int.TryParse(token, NumberStyles.None, CultureInfo.InvariantCulture, out var index) || index >= element.GetArrayLength())
                return false;
            element = element[index];
        }

        switch (element.ValueKind)
        {
            case JsonValueKind.String:
                scalar = element.GetString();
                return true;
            case JsonValueKind.Number:
                // Numbers are tried as Int64 first, then decimal, then a finite double. So 3
                // becomes a long, 1.5 a decimal, and only values outside the decimal range fall
                // back to double.
                if (element.TryGetInt64(out var integer))
                {
                    scalar = integer;
                    return true;
                }
                if (element.TryGetDecimal(out var number))
                {
                    scalar = number;
                    return true;
                }
                if (element.TryGetDouble(out var floating) && double.IsFinite(floating))
                {
                    scalar = floating;
                    return true;
                }
                return false;
            case JsonValueKind.True:
                scalar = true;
                return true;
            case JsonValueKind.False:
                scalar = false;
                return true;
            case JsonValueKind.Null:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Splits a JSON Pointer into unescaped tokens. For example, "" gives no tokens, "/" gives one
    /// empty token, and "/a~1b/c" gives "a/b" and "c".
    /// </summary>
    private static bool TryParseJsonPointer(string pointer, out string[] tokens)
    {
        tokens = Array.Empty<string>();
        if (pointer.Length == 0)
            return true;
        if (pointer[0] != '/')
            return false;
        var escapedTokens = pointer[1..].Split('/');
        tokens = new string[escapedTokens.Length];
        for (var i = 0; i < escapedTokens.Length; i++)
        {
            var token = escapedTokens[i];
            for (var j = 0; j < token.Length; j++)
            {
                if (token[j] != '~')
                    continue;
                // A tilde must be followed by 0 or 1, so "/a~" and "/a~2" are rejected.
                if (j + 1 >= token.Length || token[j + 1] is not ('0' or '1'))
                    return false;
                j++;
            }
            // "~1" is replaced before "~0", so "~01" decodes to "~1" and not to "/".
            tokens[i] = token.Replace("~1", "/", StringComparison.Ordinal).Replace("~0", "~", StringComparison.Ordinal);
        }
        return true;
    }
}
