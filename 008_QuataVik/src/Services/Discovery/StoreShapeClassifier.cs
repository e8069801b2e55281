namespace QuataVik.Services.Discovery;

using System.Text.RegularExpressions;

/// <summary>
/// Recognises the two store shapes whose folder rules are fixed enough to check.
/// </summary>
/// <remarks>
/// A Sidexis-shaped folder has two consecutive path segments shaped like
/// <c>P_&lt;digits&gt;</c> and holds files read by the DICOM extractor. A
/// Romexis-shaped folder has two consecutive numeric path segments and holds at
/// least one file named like <c>I&lt;image&gt;</c>. A folder may match both.
/// </remarks>
internal static partial class StoreShapeClassifier
{
    /// <summary>
    /// Tag returned by Classify. Callers compare against these constants, so renaming the text
    /// changes what they match.
    /// </summary>
    internal const string SidexisShape = "sidexis-shaped";
    internal const string RomexisShape = "romexis-shaped";

    /// <summary>
    /// Returns the store shapes one folder corroborates, most specific first.
    /// </summary>
    /// <param name="relativePath">The folder path relative to its extraction root.</param>
    /// <param name="fileNames">The extractable file names directly inside the folder.</param>
    /// <param name="extractorSources">Which extractor would read each file, for example <c>dicom</c>.</param>
    internal static IReadOnlyList<string> Classify(
        string relativePath,
        IReadOnlyCollection<string> fileNames,
        IReadOnlyCollection<string> extractorSources)
    {
        // Returned even when nothing matches, so callers always get a list and never null.
        var shapes = new List<string>();
        // A folder with no extractable files corroborates no shape, whatever its path looks like.
        if (fileNames.Count == 0)
        {
            return shapes;
        }

        // Backslashes are normalised so that Windows and POSIX relative paths split alike. Empty
        // entries are dropped, so "a//b/" yields just a and b.
        var segments = relativePath.Replace('\\', '/')
            .Split('/', StringSplitOptions.RemoveEmptyEntries);
        var numericRun = HasNumericRun(segments);
        var keyedRun = HasKeyedRun(segments);
        // Only the name without its extension is tested. For example, "I123.img" gives "I123",
        // which matches, while "IMG1" does not.
        var idShapedFiles = fileNames.Count(name =>
            ImageIdShape().IsMatch(Path.GetFileNameWithoutExtension(name)));
        // Source names compare case-insensitively, so "DICOM" counts as "dicom".
        var allDicom = extractorSources.Count > 0
            && extractorSources.All(source => string.Equals(source, "dicom", StringComparison.OrdinalIgnoreCase));

        if (keyedRun && allDicom)
        {
            shapes.Add(SidexisShape);
        }

        // Example: romexis_images/24/05/77 has the adjacent numeric pair 24/05, so one file named
        // I900 is enough.
        if (numericRun && idShapedFiles > 0)
        {
            shapes.Add(RomexisShape);
        }

        return shapes;
    }

    /// <summary>
    /// Needs two adjacent all-digit segments. A single numeric segment, or digits separated by a
    /// name, is not enough.
    /// </summary>
    private static bool HasNumericRun(IReadOnlyList<string> segments)
    {
        for (var index = 1; index < segments.Count; index++)
        {
            if (IsDigits(segments[index - 1]) && IsDigits(segments[index]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Two adjacent segments must both match BucketShape. For example, P_0012/P_001234 matches,
    /// while P_12/P_001234 fails because the first has fewer than four digits.
    /// </summary>
    private static bool HasKeyedRun(IReadOnlyList<string> segments)
    {
        for (var index = 1; index < segments.Count; index++)
        {
            if (BucketShape().IsMatch(segments[index - 1]) && BucketShape().IsMatch(segments[index]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// ASCII digits only, so other Unicode digits do not count. An empty segment is rejected.
    /// </summary>
    private static bool IsDigits(string value)
        => value.Length > 0 && value.All(char.IsAsciiDigit);

    /// <summary>
    /// One letter of either case, an underscore, then 4 to 6 digits. The letter is not limited to
    /// P.
    /// </summary>
    [GeneratedRegex(@"^[A-Za-z]_\d{4,6}$")]
    private static partial Regex BucketShape();

    /// <summary>
    /// One letter followed by at least one digit and nothing else.
    /// </summary>
    [GeneratedRegex(@"^[A-Za-z]\d+$")]
    private static partial Regex ImageIdShape();
}
