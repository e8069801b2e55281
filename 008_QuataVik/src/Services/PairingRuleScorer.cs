namespace QuataVik.Services;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using QuataVik.Services.Abstractions;

/// <summary>One selector-syntax candidate produced by <see cref="PairingRuleInferrer"/>.</summary>
/// <param name="BaseRuleId">The library rule id the candidate is based on, or empty for an inferred probe.</param>
/// <param name="Tier">Which evidence class produced the selector.</param>
sealed record PairingSignalCandidate(
    string BaseRuleId,
    PairingSignalTier Tier,
    Newtonsoft.Json.Linq.JObject Selector,
    string Reason,
    int FilesWithValue,
    int FilesScanned,
    IReadOnlyCollection<string> Values,
    Newtonsoft.Json.Linq.JArray? When = null);

/// <summary>One scored survivor.</summary>
/// <param name="Score">0..1, higher is better.</param>
/// <param name="Confidence">The confidence word this maps to: High, Medium or Low.</param>
sealed record PairingSignalScore(
    PairingSignalCandidate Candidate,
    double Yield,
    double Plausibility,
    double Selectivity,
    double Score,
    int Priority,
    string Confidence);

/// <summary>One candidate dropped by the scorer, with the reason.</summary>
sealed record PairingSignalRejection(PairingSignalCandidate Candidate, double Score, string Reason);

/// <summary>Ranking result: ordered survivors plus everything that was rejected and why.</summary>
sealed record PairingSignalRanking(
    IReadOnlyList<PairingSignalScore> Chosen,
    IReadOnlyList<PairingSignalRejection> Rejected);

/// <summary>
/// Scores <see cref="PairingSignalCandidate"/>s from <see cref="PairingRuleInferrer"/> so the
/// study editor proposes a small number of <b>strong</b> patient-identity rules instead of
/// emitting all of them, weak ones included.
///
/// Score = <c>plausibility</c> × <c>selectivity</c> × (0.25 + 0.75 × <c>yield</c>):
/// - <b>yield</b> — files where the rule resolves a value over files scanned;
/// - <b>plausibility</b> — does the value look like a patient identifier rather than a
///   dataset label, mode name or series description;
/// - <b>selectivity</b> — a value carrier, <i>not</i> a patient carrier. If every resolved
///   file carries the same string (a suffix that is constant across the whole study) the rule
///   "resolves" everywhere yet identifies no patient: <c>selectivity</c> goes to zero.
/// </summary>
internal static class PairingRuleScorer
{
    /// <summary>A value harvested from a vendor-stored identifier tag is authoritative.</summary>
    internal const int VendorStoredTagPriority = 10;

    /// <summary>A value harvested from a vendor header field is what the vendor wrote about the patient.</summary>
    internal const int VendorHeaderFieldPriority = 20;

    /// <summary>A file name the candidate extractors cut a value out of — a weaker signal than a header or a tag, but it corroborates one.</summary>
    internal const int ExtractedCandidatePriority = 25;

    /// <summary>A project-shaped folder name is a convention, and the weakest of the four.</summary>
    internal const int FolderConventionPriority = 30;

    /// <summary>A value longer than this cannot be a patient identifier.</summary>
    private const int MaxPlausibleValueLength = 40;

    /// <summary>A value that does not look like an identifier cannot drive a pair, however many files it resolves on.</summary>
    private const double MinimumPlausibility = 0.5;

    /// <summary>
    /// Confidence thresholds. A survivor is High only when all three of its High limits are met,
    /// otherwise Medium when all three Medium limits are met, otherwise Low.
    /// </summary>
    private const double HighConfidencePlausibility = 0.8;
    private const double HighConfidenceSelectivity = 0.9;
    private const int HighConfidenceFiles = 2;
    private const double MediumConfidencePlausibility = 0.6;
    private const double MediumConfidenceSelectivity = 0.5;
    private const int MediumConfidenceFiles = 2;

    /// <summary>
    /// A lower number sorts first when two scores tie. Any tier not listed falls to the
    /// folder-convention priority.
    /// </summary>
    internal static int PriorityFor(PairingSignalTier tier) => tier switch
    {
        PairingSignalTier.VendorStoredTag => VendorStoredTagPriority,
        PairingSignalTier.VendorHeaderField => VendorHeaderFieldPriority,
        PairingSignalTier.ExtractedCandidate => ExtractedCandidatePriority,
        _ => FolderConventionPriority
    };

    /// <summary>
    /// The least a family may resolve on. Vendor-stored tags and header fields are single
    /// values the vendor wrote into the file — one match is a strong signal. A
    /// name-derived candidate or a folder convention is a guess that must repeat on at
    /// least two files.
    /// </summary>
    internal static int MinimumFilesFor(PairingSignalTier tier) => tier switch
    {
        PairingSignalTier.VendorStoredTag => 1,
        PairingSignalTier.VendorHeaderField => 1,
        _ => 2
    };

    /// <summary>
    /// 1.0 for a birth-number-shaped value, 0.8 for a plain number of 5–20 digits, 0.6 for a
    /// 4–20 character mix of letters and digits, 0.2 for anything else, and 0 for a blank or
    /// overlong value.
    /// </summary>
    internal static double Plausibility(string? value)
    {
        // Blank or null values score zero, so they never lift the average in PlausibilityOf.
        if (string.IsNullOrWhiteSpace(value)) return 0;
        string trimmed = value.Trim();
        // The length check runs on the trimmed value, so padding alone never makes a value
        // overlong.
        if (trimmed.Length > MaxPlausibleValueLength) return 0;
        // The birth-number shape is checked before the digit counts, so a shaped value scores 1.0
        // even if it also fits a rule below.
        if (BirthNumberShape.Looks(trimmed)) return 1.0;

        // Only ASCII digits count as digits here, while any Unicode letter counts as a letter.
        int digits = trimmed.Count(char.IsAsciiDigit);
        int letters = trimmed.Count(char.IsLetter);
        // Whitespace, punctuation and non-ASCII digits all count as symbols, and any symbol rules
        // out both scores above 0.2.
        int symbols = trimmed.Length - digits - letters;

        // An all-digit value of 5 to 20 characters scores 0.8. For example, "12345" gives 0.8,
        // while "1234" falls through to 0.2.
        if (symbols == 0 && digits == trimmed.Length && trimmed.Length is >= 5 and <= VendorHeaderFieldPriority) return HighConfidencePlausibility;
        // This needs at least one letter and one digit, so "AB12" gives 0.6 but "ABCD" gives 0.2.
        if (symbols == 0 && digits >= 1 && letters >= 1 && trimmed.Length is >= 4 and <= VendorHeaderFieldPriority) return MediumConfidencePlausibility;
        return 0.2;
    }

    /// <summary>
    /// A value carrier, not a patient carrier. If every resolved file carries the same
    /// string — a constant suffix across the study — the rule matches everywhere and
    /// identifies no patient: return 0. Otherwise the ratio of non-blank values to
    /// resolved files, capped at 1.
    /// </summary>
    internal static double Selectivity(int filesWithValue, IReadOnlyCollection<string> values)
    {
        // This guards the division below and rejects a candidate that resolved on no file.
        if (filesWithValue <= 0) return 0;
        // This counts the non-blank entries in the values collection, so blank entries never add
        // selectivity.
        int distinct = values.Count(value => !string.IsNullOrWhiteSpace(value));
        // A single value seen on two or more files is the constant-suffix case. On exactly one
        // file it passes on to the ratio and gives 1.0.
        if (distinct == 1 && filesWithValue >= HighConfidenceFiles) return 0;
        // For example, 3 values over 6 resolved files gives 0.5, and the cap keeps more values
        // than files at 1.0.
        return Math.Min(1.0, (double)distinct / filesWithValue);
    }

    internal static double Yield(int filesWithValue, int filesScanned)
    {
        // A zero or negative count returns 0 before any division.
        if (filesScanned <= 0 || filesWithValue <= 0) return 0;
        return Math.Min(1.0, (double)filesWithValue / filesScanned);
    }

    /// <summary>
    /// Scores, filters and ranks the candidates, cutting the list to <paramref name="maxRules"/>.
    /// </summary>
    internal static PairingSignalRanking Rank(IEnumerable<PairingSignalCandidate> candidates, int maxRules)
    {
        var scored = new List<PairingSignalScore>();
        var rejected = new List<PairingSignalRejection>();

        foreach (PairingSignalCandidate candidate in candidates)
        {
            double yield = Yield(candidate.FilesWithValue, candidate.FilesScanned);
            double plausibility = PlausibilityOf(candidate.Values);
            double selectivity = Selectivity(candidate.FilesWithValue, candidate.Values);
            // Yield only scales the score between 0.25 and 1, so a rule found on few files still
            // ranks if it is plausible and selective. For example, 0.8 × 1.0 × (0.25 + 0.75 × 0.5)
            // = 0.5.
            double score = plausibility * selectivity * (0.25 + 0.75 * yield);

            // The checks run in this order, so each rejection carries only the first reason that
            // applies. The score is still recorded for the report.
            if (candidate.FilesWithValue < MinimumFilesFor(candidate.Tier))
                rejected.Add(new PairingSignalRejection(candidate, score,
                    $"only {candidate.FilesWithValue} sampled file(s) resolve a value"));
            else if (selectivity <= 0)
                rejected.Add(new PairingSignalRejection(candidate, score,
                    "every resolved file carries the same value, so it cannot identify a patient"));
            else if (plausibility < MinimumPlausibility)
                rejected.Add(new PairingSignalRejection(candidate, score,
                    "the resolved values do not look like a patient identifier"));
            else
                scored.Add(new PairingSignalScore(candidate, yield, plausibility, selectivity, score,
                    PriorityFor(candidate.Tier), ConfidenceOf(plausibility, selectivity, candidate.FilesWithValue)));
        }

        var chosen = new List<PairingSignalScore>();
        // Ties break on tier priority and then on the ordinal base rule id, so the ranking is the
        // same for the same input.
        foreach (PairingSignalScore entry in scored.OrderByDescending(entry => entry.Score)
                     .ThenBy(entry => entry.Priority)
                     .ThenBy(entry => entry.Candidate.BaseRuleId, StringComparer.Ordinal))
        {
            // Survivors past the budget are recorded as rejected rather than dropped. A maxRules
            // of zero or less rejects every survivor.
            if (chosen.Count >= maxRules)
                rejected.Add(new PairingSignalRejection(entry.Candidate, entry.Score,
                    $"the rule budget of {maxRules} is already spent on stronger signals"));
            else
                chosen.Add(entry);
        }

        return new PairingSignalRanking(chosen, rejected);
    }

    private static double PlausibilityOf(IReadOnlyCollection<string> values)
    {
        // Blanks are removed before averaging, so a candidate with a few empty values is not
        // penalised for them.
        var nonBlank = values.Where(value => !string.IsNullOrWhiteSpace(value)).ToList();
        if (nonBlank.Count == 0) return 0;
        return nonBlank.Average(value => Plausibility(value));
    }

    private static string ConfidenceOf(double plausibility, double selectivity, int filesWithValue)
    {
        // HighConfidenceFiles and MediumConfidenceFiles are both 2, so a one-file vendor match
        // passes the filters but is always rated Low.
        if (filesWithValue >= HighConfidenceFiles && plausibility >= HighConfidencePlausibility && selectivity >= HighConfidenceSelectivity)
            return "High";
        if (filesWithValue >= MediumConfidenceFiles && plausibility >= MediumConfidencePlausibility && selectivity >= MediumConfidenceSelectivity)
            return "Medium";
        return "Low";
    }
}
