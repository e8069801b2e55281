/*
 * Static helpers turn pairing selectors, targets, dry-run results and sampling outcomes into
 * display labels, styled text segments and status brushes. Counts and numbers are formatted with
 * the invariant culture, so labels read the same on every machine locale. Selector labels combine
 * the kind with the first non-blank identity field, and status strings map to fixed brushes.
 * TreeDraft builds a folder tree from relative paths: ChildFolder creates each nested node on
 * first use, and files are collected per node. The private records carry sampled files, files that
 * could not be wrapped, and tier analysis between the sampler and the view.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Media;
using Newtonsoft.Json.Linq;
using QuataVik.DTO.Propojka;
using QuataVik.Services.Abstractions;

namespace QuataVik.ViewModels;

public sealed partial class PairingRulesViewModel : ViewModelBase
{
    /// <summary>
    /// Shared static brushes, so every instance reuses the same objects; StatusBrush picks among
    /// them.
    /// </summary>
    private static readonly IBrush PairedBrush = new SolidColorBrush(Color.Parse("#8FE39B"));
    private static readonly IBrush AmbiguousBrush = new SolidColorBrush(Color.Parse("#FFB48A"));
    private static readonly IBrush NotFoundBrush = new SolidColorBrush(Color.Parse("#FFC680"));
    private static readonly IBrush NoResultBrush = new SolidColorBrush(Color.Parse("#C4C4CE"));
    private static readonly IBrush PreflightBrush = new SolidColorBrush(Color.Parse("#8CD3F5"));

    /// <summary>
    /// Returns null for null, blank or control-only input. Longer values keep their first
    /// MaxEvidenceValueLength characters plus "…", so the result is at most one character over the
    /// limit.
    /// </summary>
    private static string? ShortenEvidenceValue(string? value)
    {
        var trimmed = value?.Trim();
        if (string.IsNullOrEmpty(trimmed))
            return null;

        // Drops embedded control characters such as CR/LF, so "a\r\nb" becomes "ab". The second
        // Trim is needed because a leading non-whitespace control character like "\0" hides spaces
        // from the first Trim: "\0 x" ends up as "x".
        var flattened = new string(trimmed
            .Where(character => !char.IsControl(character))
            .ToArray())
            .Trim();
        if (flattened.Length == 0)
            return null;
        if (flattened.Length <= MaxEvidenceValueLength)
            return flattened;

        return flattened[..MaxEvidenceValueLength] + "…";
    }

    private sealed record EnvelopeEvidence(string Location, string? Value);

    /// <summary>
    /// A missing value yields one Missing segment. Otherwise there are three segments in which only
    /// the value carries the given kind, so the surrounding text and quotes stay Plain. For
    /// example, Location "dicom:PatientID" with Value "123" yields `dicom:PatientID = "`, `123` and
    /// `"`.
    /// </summary>
    private static List<PairingTextSegment> DescribeEvidenceSegments(
        EnvelopeEvidence match,
        PairingValueKind kind)
    {
        if (match.Value is null)
        {
            return
            [
                new PairingTextSegment($"{match.Location} (no value)", PairingValueKind.Missing)
            ];
        }

        return
        [
            new PairingTextSegment($"{match.Location} = \"", PairingValueKind.Plain),
            new PairingTextSegment(match.Value, kind),
            new PairingTextSegment("\"", PairingValueKind.Plain)
        ];
    }

    /// <summary>
    /// Matches the kind case-insensitively, so "TiffTag" gives "tiff". A null or unlisted kind
    /// gives null.
    /// </summary>
    private static string? SelectorSourcePrefix(ExternalDataPairingV2SelectorSettings selector)
    {
        return (selector.Kind ?? string.Empty).ToLowerInvariant() switch
        {
            "dicomtag" => "dicom",
            "vixwinfield" or "tifftag" => "tiff",
            "filesignature" => "signature",
            "filename" or "folder" or "path" or "filesystemfield" => "filepath",
            _ => null
        };
    }

    /// <summary>
    /// Candidates are checked in this order and the first non-blank one wins, trimmed. With Keyword
    /// blank and Field " PatientID ", the result is "PatientID".
    /// </summary>
    private static string? SelectorIdentityToken(ExternalDataPairingV2SelectorSettings selector)
    {
        string?[] candidates =
        [
            selector.Keyword,
            selector.Field,
            selector.JsonPointer,
            selector.Parser,
            selector.Format,
            selector.Extension
        ];
        foreach (var candidate in candidates)
        {
            if (!string.IsNullOrWhiteSpace(candidate))
                return candidate.Trim();
        }

        return null;
    }

    /// <summary>
    /// With kind "dicomTag", keyword "PatientID" and Tag 16, the label is "dicomTag:PatientID (tag
    /// 16)". Without any identity field it is just the kind.
    /// </summary>
    private static string DescribeSelector(ExternalDataPairingV2SelectorSettings? selector)
    {
        if (selector is null)
            return "(no selector)";

        var kind = string.IsNullOrWhiteSpace(selector.Kind) ? "(unknown kind)" : selector.Kind!;
        var identity = SelectorIdentityToken(selector);
        var label = identity is null ? kind : $"{kind}:{identity}";
        if (selector.Tag is int tag)
            label += $" (tag {tag.ToString(CultureInfo.InvariantCulture)})";
        return label;
    }

    /// <summary>
    /// A blank Kind falls back to "(default)" even when TypeCode is set. The type code is appended
    /// in parentheses only when it is non-blank.
    /// </summary>
    private static string DescribeTarget(ExternalDataPairingV2TargetSettings? target)
    {
        if (target is null || string.IsNullOrWhiteSpace(target.Kind))
            return "(default)";
        return string.IsNullOrWhiteSpace(target.TypeCode)
            ? target.Kind!
            : $"{target.Kind} ({target.TypeCode})";
    }

    /// <summary>
    /// A blank RuleId shows "-" and ignores Priority. A priority of 2 on rule "r1" shows "r1 (tier
    /// 2)".
    /// </summary>
    private static string DescribeDecidingRule(DryRunPairingResultDto result)
    {
        if (string.IsNullOrWhiteSpace(result.RuleId))
            return "-";
        return result.Priority is int priority
            ? $"{result.RuleId} (tier {priority.ToString(CultureInfo.InvariantCulture)})"
            : result.RuleId;
    }

    private static string NormalizeOutcome(string? outcome)
    {
        return string.IsNullOrWhiteSpace(outcome) ? "UNKNOWN" : outcome;
    }

    /// <summary>
    /// Matching is exact and case-sensitive. The no-result and not-sent statuses share one brush,
    /// and any other string falls back to white.
    /// </summary>
    private static IBrush StatusBrush(string status)
    {
        return status switch
        {
            "PAIRED" => PairedBrush,
            "AMBIGUOUS" => AmbiguousBrush,
            "NOT_FOUND" => NotFoundBrush,
            NoResultStatus or NotSentStatus => NoResultBrush,
            PreflightStatus => PreflightBrush,
            _ => Brushes.White
        };
    }

    /// <summary>
    /// At most six detected types are listed, with no marker for any that were cut. An example
    /// result is "Sampled 15 file(s): .dcm x12, (no extension) x3".
    /// </summary>
    private static string BuildSampleSummary(PairingAutoDetectResult sample)
    {
        var suffix = sample.DetectedTypes.Count == 0
            ? "no recognizable file types"
            : string.Join(", ", sample.DetectedTypes
                .Take(6)
                .Select(type => (string.IsNullOrWhiteSpace(type.Extension) ? "(no extension)" : type.Extension) + $" x{type.Count.ToString(CultureInfo.InvariantCulture)}"));
        return $"Sampled {sample.FilesScanned.ToString(CultureInfo.InvariantCulture)} file(s): {suffix}";
    }

    private static string BuildResultSummary(DryRunPairingSummaryDto summary)
    {
        return $"Result: {summary.Total.ToString(CultureInfo.InvariantCulture)} file(s), PAIRED {summary.Paired.ToString(CultureInfo.InvariantCulture)}, NOT_FOUND {summary.NotFound.ToString(CultureInfo.InvariantCulture)}, AMBIGUOUS {summary.Ambiguous.ToString(CultureInfo.InvariantCulture)}";
    }

    /// <summary>
    /// The bucket appears only when it is non-blank. The GUID uses the hyphenated "D" format.
    /// </summary>
    private static string BuildProfileLabel(int index, string? bucket, Guid idExternalDataProfile)
    {
        return string.IsNullOrWhiteSpace(bucket)
            ? $"Profile {index.ToString(CultureInfo.InvariantCulture)} · {idExternalDataProfile:D}"
            : $"Profile {index.ToString(CultureInfo.InvariantCulture)} - {bucket} · {idExternalDataProfile:D}";
    }

    private static string BuildFolderLabel(PairingProfileOption? profile)
    {
        var folderPath = profile?.FolderPath;
        return string.IsNullOrWhiteSpace(folderPath)
            ? "The profile on the server names no folder."
            : $"Folder stored with the profile: {folderPath}";
    }

    private sealed record EditorTierAnalysis(
        IReadOnlyList<string> Labels,
        IReadOnlyList<string> WarningsByIndex,
        IReadOnlyList<string> Warnings,
        int TierCount);

    // ── Folder tree built from relative paths ─────────────────────────────
    private sealed class TreeDraft
    {
        public TreeDraft(string name, string path)
        {
            Name = name;
            Path = path;
            // Folder names compare case-insensitively, so "Scans" and "scans" share one node,
            // which keeps the first spelling seen. Child folders enumerate in sorted order.
            Folders = new SortedDictionary<string, TreeDraft>(StringComparer.OrdinalIgnoreCase);
            Files = new List<PairingFileRow>();
        }

        public string Name { get; }
        public string Path { get; }
        public SortedDictionary<string, TreeDraft> Folders { get; }
        public List<PairingFileRow> Files { get; }

        /// <summary>
        /// Get-or-create: repeated calls with the same segment return the same node. The root,
        /// whose path is empty, gives its child the bare segment as path, so "scans" then "left"
        /// yields "scans/left".
        /// </summary>
        public TreeDraft ChildFolder(string segment)
        {
            if (!Folders.TryGetValue(segment, out var folder))
            {
                folder = new TreeDraft(
                    segment,
                    string.IsNullOrEmpty(Path) ? segment : Path + "/" + segment);
                Folders[segment] = folder;
            }

            return folder;
        }
    }

    // One real file chosen from the user's root folder, already scanned for the
    // markers the selectors look for.
    private sealed record SampledEnvelope(
        string DisplayName,
        string FileName,
        string RelativePath,
        long? SizeBytes,
        JObject Envelope,
        DryRunPairingFileDto Request,
        bool ExtractorsFoundData);

    // A file the user picked that could not even be wrapped (unreadable, not a
    // regular file, ...) — reported rather than silently dropped from the sample.
    private sealed record UnusableSample(
        string FileName,
        string RelativePath,
        long? SizeBytes,
        string Reason);

    // What the sampler produced: the usable envelopes plus the files it could
    // not wrap at all.
    private sealed partial record SampleComposition(
        IReadOnlyList<SampledEnvelope> Envelopes,
        IReadOnlyList<UnusableSample> Unusable);
}
