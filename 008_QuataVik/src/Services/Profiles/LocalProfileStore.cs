/*
 * Keeps profiles as one indented camelCase JSON file per profile Guid in a single folder, reading
 * and writing disk on every call with no cached state. Create assigns a fresh Guid and schema "1"
 * before writing. Import parses an outside file, checks it with Validate, and writes it under the
 * Guid it carries. Export serializes a stored profile to any path with the same ToJson used for
 * storage, so an exported file can be imported unchanged. Listing reads every JSON file in the
 * folder, skips the unparsable ones and sorts the rest by name.
 */
using System.Text.Json;
using QuataVik.Infrastructure.Runtime;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Profiles;

/// <summary>
/// File-system backed profile store. One <see cref="LocalProfileDocument"/> per
/// file, named <c>{idExternalDataProfile:D}.json</c>. Because the file is the whole
/// profile (path + settings JSON travel together), sharing a profile between
/// machines is just exporting that one file and importing it on the other machine.
/// </summary>
public sealed class LocalProfileStore : ILocalProfileStore
{
    /// <summary>
    /// CamelCase naming applies in both directions: files are written with keys such as
    /// idExternalDataProfile, and because matching stays case-sensitive, PascalCase keys in a file
    /// would leave those properties unset on read.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
    };

    public LocalProfileStore(string? root = null)
    {
        // Without an explicit folder, profiles live in a profiles subfolder of the application
        // data root.
        Root = root ?? Path.Combine(AppPathResolver.GetAppDataRoot(), "profiles");
    }

    /// <summary>Folder holding one <c>{id:D}.json</c> per profile.</summary>
    public string Root { get; }

    /// <inheritdoc />
    public Task<IReadOnlyList<LocalProfileDocument>> ListAsync(CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // A folder that does not exist yet means no profiles, not an error.
        if (!Directory.Exists(Root))
        {
            return Task.FromResult<IReadOnlyList<LocalProfileDocument>>(
                Array.Empty<LocalProfileDocument>());
        }

        // TryRead turns only JSON parse failures into null; a file that parses to null is also
        // filtered out here, and the remaining profiles are sorted by name, ignoring case.
        var documents = Directory.EnumerateFiles(Root, "*.json")
            .Select(TryRead)
            .Where(profile => profile is not null)
            .Select(profile => profile!)
            .OrderBy(profile => profile.Name, StringComparer.OrdinalIgnoreCase)
            .ToArray();

        return Task.FromResult<IReadOnlyList<LocalProfileDocument>>(documents);
    }

    /// <inheritdoc />
    public async Task<LocalProfileDocument> CreateAsync(
        string name,
        string path,
        string? settingsJson,
        CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            throw new InvalidOperationException("A local profile needs a name.");
        }

        if (string.IsNullOrWhiteSpace(path))
        {
            throw new InvalidOperationException("A local profile needs a folder path.");
        }

        // Schema version "1" matches the only version Validate accepts, so a created profile can
        // later be exported and imported again. The name and path are trimmed, and the settings
        // JSON is kept verbatim.
        var document = new LocalProfileDocument(
            "1",
            Guid.NewGuid(),
            name.Trim(),
            path.Trim(),
            settingsJson,
            null);

        await WriteAsync(document, cancellationToken).ConfigureAwait(false);
        return document;
    }

    /// <inheritdoc />
    public async Task ExportAsync(
        Guid idExternalDataProfile,
        string destinationPath,
        CancellationToken cancellationToken = default)
    {
        // Reads the stored profile by id; a missing file becomes InvalidOperationException, while
        // unparsable stored JSON surfaces as the serializer's own exception.
        var document = await ReadAsync(idExternalDataProfile, cancellationToken).ConfigureAwait(false)
            ?? throw new InvalidOperationException(
                $"No local profile exists with id {idExternalDataProfile}.");

        if (string.IsNullOrWhiteSpace(destinationPath))
        {
            throw new InvalidOperationException("A destination file is required.");
        }

        // A bare file name has no directory part, so no folder is created and the file is written
        // relative to the current directory; an existing file at the destination is overwritten.
        var directory = Path.GetDirectoryName(destinationPath);
        if (!string.IsNullOrWhiteSpace(directory))
        {
            Directory.CreateDirectory(directory);
        }

        await File.WriteAllTextAsync(destinationPath, ToJson(document), cancellationToken)
            .ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<LocalProfileDocument> ImportAsync(
        string sourcePath,
        CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(sourcePath) || !File.Exists(sourcePath))
        {
            throw new InvalidOperationException($"The profile file was not found: {sourcePath}");
        }

        LocalProfileDocument? document;
        try
        {
            var json = await File.ReadAllTextAsync(sourcePath, cancellationToken).ConfigureAwait(false);
            document = JsonSerializer.Deserialize<LocalProfileDocument>(json, JsonOptions);
        }
        catch (JsonException exc)
        {
            // Parse errors are rewrapped so callers see the same exception type as for a missing
            // or invalid file, with the original kept as the inner exception.
            throw new InvalidOperationException(
                $"The file is not a Propojka profile: {exc.Message}", exc);
        }

        // Validate throws on a null document, so the null-forgiving uses below hold.
        Validate(document);

        // Import keeps the profile's identity (its Guid): if that exact profile
        // already exists it is overwritten in place, which is the natural
        // "this is the same profile, update it" outcome when re-importing.
        await WriteAsync(document!, cancellationToken).ConfigureAwait(false);
        return document!;
    }

    /// <inheritdoc />
    public Task DeleteAsync(Guid idExternalDataProfile, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var filePath = FilePathOf(idExternalDataProfile);
        // Deleting an id that has no file is a no-op.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }

        return Task.CompletedTask;
    }

    /// <summary>JSON text for a document — the exact export-file format.</summary>
    public static string ToJson(LocalProfileDocument document)
        => JsonSerializer.Serialize(document, JsonOptions);

    /// <summary>
    /// Checks run in order and only the first failure is reported: null document, schema version
    /// other than exactly "1", Guid.Empty id (which is what a file without the key deserializes
    /// to), blank name, blank path.
    /// </summary>
    private static void Validate(LocalProfileDocument? document)
    {
        if (document is null)
        {
            throw new InvalidOperationException("The file is not a Propojka profile: it is empty.");
        }

        if (!string.Equals(
                document.SchemaVersion,
                "1",
                StringComparison.Ordinal))
        {
            throw new InvalidOperationException(
                $"The file is not a Propojka profile: unsupported schema version '{document.SchemaVersion}'.");
        }

        if (document.IdExternalDataProfile == Guid.Empty)
        {
            throw new InvalidOperationException(
                "The file is not a Propojka profile: idExternalDataProfile is missing.");
        }

        if (string.IsNullOrWhiteSpace(document.Name))
        {
            throw new InvalidOperationException("The file is not a Propojka profile: the name is missing.");
        }

        if (string.IsNullOrWhiteSpace(document.Path))
        {
            throw new InvalidOperationException(
                "The file is not a Propojka profile: the folder path is missing.");
        }
    }

    private async Task<LocalProfileDocument?> ReadAsync(Guid idExternalDataProfile, CancellationToken cancellationToken)
    {
        var filePath = FilePathOf(idExternalDataProfile);
        if (!File.Exists(filePath))
        {
            return null;
        }

        var json = await File.ReadAllTextAsync(filePath, cancellationToken).ConfigureAwait(false);
        return JsonSerializer.Deserialize<LocalProfileDocument>(json, JsonOptions);
    }

    /// <summary>
    /// Used only by listing; read errors other than JSON parse errors are not caught, and the
    /// parsed document is not run through Validate.
    /// </summary>
    private LocalProfileDocument? TryRead(string filePath)
    {
        try
        {
            var json = File.ReadAllText(filePath);
            return JsonSerializer.Deserialize<LocalProfileDocument>(json, JsonOptions);
        }
        catch (JsonException)
        {
            // A corrupt file is skipped rather than failing the whole list —
            // one bad export shouldn't hide every other local profile.
            return null;
        }
    }

    private async Task WriteAsync(LocalProfileDocument document, CancellationToken cancellationToken)
    {
        // The folder is created on the first write, so a fresh store needs no setup. The file is
        // named by the document's Guid, so writing the same Guid again replaces the earlier file.
        Directory.CreateDirectory(Root);
        await File.WriteAllTextAsync(FilePathOf(document.IdExternalDataProfile), ToJson(document), cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Format D gives the 36-character hyphenated lowercase form, so the same Guid always maps to
    /// the same file name.
    /// </summary>
    private string FilePathOf(Guid idExternalDataProfile)
        => Path.Combine(Root, $"{idExternalDataProfile:D}.json");
}
