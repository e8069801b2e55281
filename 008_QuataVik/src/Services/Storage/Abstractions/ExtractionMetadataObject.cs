namespace QuataVik.Services.Storage.Abstractions;

/// <summary>
/// Pure helpers that compute the relative path + object key for an
/// extraction-metadata JSON blob that accompanies an extracted body.
///
/// Path convention — sibling reserved folder rather than a file-level
/// suffix:
///
///   body   : folder/sub/Image_001.png
///   meta   : folder/sub/_extraction/Image_001.png.json
/// </summary>
public static class ExtractionMetadataObject
{
    /// <summary>
    /// Reserved subfolder name inside a body's parent directory.
    /// </summary>
    public const string FolderName = "_extraction";

    /// <summary>
    /// Content-Type stamped on the uploaded blob.
    /// </summary>
    public const string ContentType = "application/json; charset=utf-8";

    /// <summary>
    /// Compute the body's <em>parent-folder-preserving</em> relative path
    /// for the extraction-metadata sibling of
    /// <paramref name="bodyRelativePath"/>.
    ///   "folder/sub/Image_001.png"
    /// becomes
    ///   "folder/sub/_extraction/Image_001.png.json"
    /// </summary>
    /// <remarks>
    /// Back-slashes are normalised to forward-slashes and leading slashes
    /// are removed. Root-level bodies (e.g. "Image_001.png" with no parent
    /// folder) resolve to "_extraction/Image_001.png.json" — no leading slash.
    /// </remarks>
    public static string BuildRelativePath(string bodyRelativePath)
    {
        // Null, empty and whitespace-only paths are rejected here so no key is built without a
        // file name.
        if (string.IsNullOrWhiteSpace(bodyRelativePath))
        {
            throw new ArgumentException(
                "Body relative path must not be empty.",
                nameof(bodyRelativePath));
        }

        // Separators are normalised before the last slash is searched, so Windows-style and
        // forward-slash paths split at the same place.
        var rel = bodyRelativePath.Replace('\\', '/').TrimStart('/');
        var lastSlash = rel.LastIndexOf('/');

        // Example: "a\\b\\Image.png" becomes "a/b/_extraction/Image.png.json"; the file name keeps
        // its own extension and gains ".json".
        return lastSlash < 0
            ? FolderName + "/" + rel + ".json"
            : rel[..lastSlash] + "/" + FolderName + "/" + rel[(lastSlash + 1)..] + ".json";
    }

    /// <summary>
    /// Build the exact object key (object name within the bucket) for
    /// a body's extraction-metadata JSON.
    /// </summary>
    /// <param name="normalizedPrefix">
    /// The bucket prefix; leading/trailing slashes are stripped. May be
    /// null or empty to target the bucket root directly.
    /// </param>
    /// <param name="bodyRelativePath">
    /// Same <c>relativePath</c> the body itself was uploaded with.
    /// </param>
    public static string BuildObjectKey(string? normalizedPrefix, string bodyRelativePath)
    {
        // Body path validation runs first, so an empty body path throws even when a prefix is
        // given.
        var rel = BuildRelativePath(bodyRelativePath);
        // A whitespace-only prefix counts as absent. Trimming both ends means exactly one slash
        // joins the parts: "/exports/" gives "exports/a/_extraction/x.png.json".
        return string.IsNullOrWhiteSpace(normalizedPrefix)
            ? rel
            : normalizedPrefix.Trim('/') + "/" + rel;
    }

    /// <summary>
    /// UTF-8 <em>without</em> BOM encoding for the payload bytes.
    /// </summary>
    private static readonly System.Text.UTF8Encoding Utf8NoBom = new(encoderShouldEmitUTF8Identifier: false);

    /// <summary>
    /// Without a BOM the first byte is the JSON itself; the charset already sits in ContentType.
    /// </summary>
    public static byte[] EncodePayload(string json)
    {
        ArgumentNullException.ThrowIfNull(json);
        return Utf8NoBom.GetBytes(json);
    }
}
