/*
 * Holds the limits and defaults for pairing folder scans, normalizers that pull caller settings
 * into allowed ranges, and the records that carry a detection request and its proposed file types,
 * selection masks and pairing rules. Scan settings sit optionally inside the request and fall back
 * to defaults when null.
 */
namespace QuataVik.Services.Abstractions;

public static class PairingScanLimits
{
    public const int UnlimitedDepth = -1;
    public const int MaxDepthCeiling = 64;

    public const int DefaultMaxFiles = 200;
    public const int DefaultSampleLimit = 200;
    public const int DeepScanFileLimit = 8000;
    public const int AllFiles = 0;
    public const int MaxFilesCeiling = 2000;

    public const int DefaultMaxRules = 8;
    public const int MaxRulesCeiling = 32;

    public const int DefaultTextCodePage = 1250;

    /// <summary>
    /// Builds a new record, and null input uses the defaults. For example, MaxDepth -5 becomes -1
    /// (unlimited), 100 becomes 64 and 0 stays 0; MaxRules 0 becomes 1 and 50 becomes 32;
    /// TextCodePage 0 becomes 1250.
    /// </summary>
    public static PairingScanSettings Normalize(PairingScanSettings? settings)
    {
        settings ??= new PairingScanSettings();
        return new PairingScanSettings(
            MaxDepth: settings.MaxDepth < 0 ? UnlimitedDepth : Math.Min(settings.MaxDepth, MaxDepthCeiling),
            MaxRules: Math.Clamp(settings.MaxRules, 1, MaxRulesCeiling),
            TextCodePage: settings.TextCodePage > 0 ? settings.TextCodePage : DefaultTextCodePage);
    }

    /// <summary>Converts 0 (= all files) to a huge int so it never becomes the "deep scan" cap.</summary>
    public static int NormalizeSampleLimit(int sampleLimit) =>
        sampleLimit <= 0 ? int.MaxValue : Math.Clamp(sampleLimit, 1, DeepScanFileLimit);
}

public sealed record PairingScanSettings(
    int MaxDepth = PairingScanLimits.UnlimitedDepth,
    int MaxRules = PairingScanLimits.DefaultMaxRules,
    int TextCodePage = PairingScanLimits.DefaultTextCodePage);

/// <summary>
/// SampleLimit defaults to 200. Once normalized, zero or a negative value means every file, and
/// larger values are capped at 8000.
/// </summary>
public sealed record PairingAutoDetectRequest(
    string FolderPath,
    int SampleLimit = PairingScanLimits.DefaultSampleLimit,
    bool ReadFileBytes = true,
    PairingScanSettings? Scan = null);

public sealed record DetectedFileType(
    string Extension,
    string Signature,
    int Count);

public sealed record ProposedFileSelection(
    string FileMask,
    string FileRegexMask,
    string FolderRegexMask);

public sealed record ProposedPairingRule(
    string RuleId,
    int Priority,
    string RuleJson,
    string Reason,
    int FilesWithValue,
    int FilesScanned,
    string Confidence,
    IReadOnlyList<string>? SampleValues = null);
