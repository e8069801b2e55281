using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using QuataVik.DTO.Propojka;
using QuataVik.Services;
using QuataVik.Services.Abstractions;

namespace QuataVik.ViewModels;

public sealed partial class PairingRulesViewModel : ViewModelBase
{
  /// <summary>
  /// Read off the sampled file alone, before anything is sent -- the local preview
  /// the tab renders on selection.
  /// </summary>
  private static PairingFileRow BuildPreflightRow(PairingProfileOption profile, SampledEnvelope envelope)
  {
    IReadOnlyList<ExternalDataPairingRuleSettings> rules =
      profile.Pairing?.Rules ?? new List<ExternalDataPairingRuleSettings>();
    // Preflight has no dry-run result or deciding rule, so identifiers come from the envelope
    // alone.
    var identifierSegments = BuildIdentifierSegments(null, null, envelope.Envelope);
    // preflight: true turns every rule's value cell into "not compared" and its when-outcome into
    // the local-preflight note.
    var ruleUseRows = BuildRuleUseRows(null, rules, envelope.Envelope, preflight: true);
    (List<PairingMetadataRow> metadataRows, IReadOnlyList<PairingTextSegment> metadataNote) =
      BuildMetadata(envelope.Envelope, envelope);
    return new PairingFileRow(
      envelope.FileName,
      envelope.RelativePath,
      envelope.SizeBytes,
      PreflightStatus,
      StatusBrush(PreflightStatus),
      "-",
      "-",
      string.Empty,
      BuildExtractedText(metadataRows, metadataNote),
      "No server was contacted: these are the values the rules read from this file locally, before any dry run.")
    {
      IdentifierText = PairingTextSegment.Concat(identifierSegments),
      IdentifierSegments = identifierSegments,
      PairingUseText = BuildPairingUseText(ruleUseRows),
      RuleUseRows = ruleUseRows,
      MetadataRows = metadataRows,
      MetadataNote = metadataNote,
    };
  }

  /// <summary>
  /// The Identifier cell: identifier candidates when the envelope has them, otherwise
  /// the value the rule's predicate read -- each segment carrying its own display colour.
  /// </summary>
  private static List<PairingTextSegment> BuildIdentifierSegments(
    DryRunPairingResultDto result,
    ExternalDataPairingRuleSettings rule,
    JObject envelope)
  {
    // FindCandidateEvidence already drops entries without a value. At most two candidates are
    // shown, separated by " · ".
    EnvelopeEvidence[] candidates = envelope is null
      ? Array.Empty<EnvelopeEvidence>()
      : FindCandidateEvidence(envelope).Take(MaxRowIdentifiers).ToArray();
    if (candidates.Length == 0)
    {
      // Without candidates the cell falls back to the predicate value. Preflight passes a null
      // result and rule here.
      return BuildPredicateValueSegments(result, rule, envelope);
    }

    var segments = new List<PairingTextSegment>();
    foreach (var match in candidates)
    {
      if (segments.Count > 0)
      {
        segments.Add(new PairingTextSegment(" · ", PairingValueKind.Plain));
      }

      segments.AddRange(DescribeIdentifier(match));
    }

    return segments;
  }

  private static List<PairingTextSegment> DescribeIdentifier(EnvelopeEvidence match) =>
    match.Value is null
      ? new List<PairingTextSegment> { new(match.Location + " (no value)", PairingValueKind.Missing) }
      : new List<PairingTextSegment>
      {
        new(match.Location + "=", PairingValueKind.Plain),
        new(match.Value, PairingValueKind.Possible),
      };

  /// <summary>
  /// For every rule reported by the dry run (or, without one, every rule in the loaded
  /// profile), the selector value(s) found in the selected file plus the <c>when</c>
  /// gate outcome.
  /// </summary>
  private static List<PairingRuleUseRow> BuildRuleUseRows(
    DryRunPairingResultDto result,
    IReadOnlyList<ExternalDataPairingRuleSettings> rules,
    JObject envelope,
    bool preflight = false)
  {
    // Report entries without a RuleId are dropped. If none remain, the profile's rules stand in,
    // carrying only RuleId and Priority, so Matched is false and State and WhenSatisfied are null.
    // Preflight passes no result and always takes this path.
    var observed = (result?.Rules ?? []).Where(entry => !string.IsNullOrWhiteSpace(entry.RuleId)).ToList();
    if (observed.Count == 0)
    {
      observed = rules
        .Where(rule => !string.IsNullOrWhiteSpace(rule.RuleId))
        .Select(rule => new DryRunPairingRuleReportDto { RuleId = rule.RuleId, Priority = rule.Priority })
        .ToList();
    }

    var rows = new List<PairingRuleUseRow>();
    foreach (var entry in observed)
    {
      // Lookup is ordinal and the first rule with that id wins. A rule the server reports but the
      // profile lacks gives a null rule: no evidence and the "not in the loaded profile" label.
      ExternalDataPairingRuleSettings rule = rules.FirstOrDefault(
        item => string.Equals(item.RuleId, entry.RuleId, StringComparison.Ordinal));
      IReadOnlyList<EnvelopeEvidence> selectorMatches = rule?.Selector is null
        ? Array.Empty<EnvelopeEvidence>()
        : FindEvidenceMatches(envelope, rule.Selector);
      var evidenceLines = new List<PairingTextLine>();
      var evidenceItems = new List<PairingEvidenceItem>();
      // At most three selector matches are listed per rule.
      foreach (var match in selectorMatches.Take(3))
      {
        evidenceLines.Add(new PairingTextLine(DescribeEvidenceSegments(match, PairingValueKind.Possible)));
        evidenceItems.Add(new PairingEvidenceItem(
          match.Location,
          new List<PairingTextSegment> { new(match.Value, PairingValueKind.Possible) }));
      }

      // The dash keeps the cell from rendering empty. The has-evidence flag passed below still
      // comes from selectorMatches, so it stays false.
      if (evidenceLines.Count == 0)
      {
        evidenceLines.Add(new PairingTextLine(
          new List<PairingTextSegment> { new("—", PairingValueKind.Missing) }));
      }

      // The one-row layout renders flat text: join the same per-value chips the popup uses.
      var evidenceSegments = new List<PairingTextSegment>();
      // Chips are joined with ", ". When there is no evidence, the single dash is the whole cell.
      foreach (var line in evidenceLines)
      {
        if (evidenceSegments.Count > 0)
        {
          evidenceSegments.Add(new PairingTextSegment(", ", PairingValueKind.Plain));
        }

        evidenceSegments.AddRange(line.Segments);
      }

      // "not compared": the preflight was computed locally against the file and the
      // profile's rules, not against the server's answer -- it is not a verdict.
      IReadOnlyList<PairingTextSegment> valueSegments = preflight
        ? new List<PairingTextSegment> { new("not compared", PairingValueKind.NotCompared) }
        : entry.Matched
          ? DescribeResolvedValueSegments(entry, PairingValueKind.Possible)
          : DescribeResolvedValueSegments(entry, PairingValueKind.Missing);
      rows.Add(new PairingRuleUseRow(
        entry.RuleId,
        entry.Matched,
        DescribeMatcher(rule),
        evidenceSegments,
        evidenceLines,
        evidenceItems,
        valueSegments,
        selectorMatches.Count > 0,
        preflight ? "local preflight — nothing was sent to the server" : DescribeWhenOutcome(entry)));
    }

    return rows;
  }

  /// <summary>
  /// The prose lines of every rule row, one block of text for the identifier summary.
  /// </summary>
  private static string BuildPairingUseText(IReadOnlyList<PairingRuleUseRow> rows)
  {
    return string.Join(
      Environment.NewLine,
      rows.SelectMany(row => row.ProseLines()));
  }

  private static (List<PairingMetadataRow> Rows, IReadOnlyList<PairingTextSegment> Note) BuildMetadata(
    JObject envelope,
    SampledEnvelope sent)
  {
    // A null envelope yields no rows, and the note explains why the cell is empty.
    if (envelope is null)
    {
      return (new List<PairingMetadataRow>(), ExplainSegments(
        "the sent envelope for this file is not available",
        PairingValueKind.NotCompared));
    }

    // Identifier candidates come before metadata and null values are dropped. Deduplication keeps
    // the first entry per location, so a key in both collections shows the candidate's value.
    List<EnvelopeEvidence> matches = EnumerateEnvelopeEvidence(
        envelope,
        EnvelopeIdentifierCandidatesKey,
        EnvelopeMetadataKey)
      .Where(match => match.Value is not null)
      .GroupBy(match => match.Location, StringComparer.Ordinal)
      .Select(group => group.First())
      .ToList();
    if (matches.Count > 0)
    {
      var rows = matches
        .Take(MaxMetadataLines)
        .Select(match => new PairingMetadataRow(
          match.Location,
          new List<PairingTextSegment> { new(match.Value, PairingValueKind.Possible) }))
        .ToList();
      // Only the overflow is counted. For example, 12 matches against a limit of 10 leave 10 rows
      // and a note of "+2 more".
      IReadOnlyList<PairingTextSegment> note = matches.Count > MaxMetadataLines
        ? ExplainSegments("+" + (matches.Count - MaxMetadataLines).ToString(CultureInfo.InvariantCulture) + " more", PairingValueKind.NotCompared)
        : Array.Empty<PairingTextSegment>();
      return (rows, note);
    }

    // The choice of note depends on ExtractorsFoundData. A null sent envelope takes the "found
    // nothing" wording.
    return (new List<PairingMetadataRow>(), ExplainSegments(
      sent is not null && sent.ExtractorsFoundData
        ? "The extractors found data in this file, but nothing the profile's rules select, so the envelope sent for it carries no selector metadata."
        : "The metadata extractors found nothing in this file (no recognised DICOM or TIFF content), so no rule could select a value from it.",
      PairingValueKind.Missing));
  }

  /// <summary>
  /// Plain-text form of the Metadata cell, for the clipboard: the row summaries, then
  /// the note when it has text.
  /// </summary>
  private static string BuildExtractedText(
    IReadOnlyList<PairingMetadataRow> rows,
    IReadOnlyList<PairingTextSegment> note)
  {
    // Zero-length lines are dropped, so a note with no text adds no trailing empty line.
    return string.Join(
      Environment.NewLine,
      rows.Select(row => row.Summary)
        .Concat(new[] { PairingTextSegment.Concat(note) })
        .Where(line => line.Length > 0));
  }

  private static IReadOnlyList<PairingTextSegment> ExplainSegments(string text, PairingValueKind kind)
  {
    return new List<PairingTextSegment> { new(text, kind) };
  }

  private static List<PairingTextSegment> DescribeRuleValue(string ruleId, string value, PairingValueKind kind)
  {
    // A blank rule id is shown as "(no rule)" so the line never starts with a bare equals sign.
    return new List<PairingTextSegment>
    {
      new((string.IsNullOrWhiteSpace(ruleId) ? "(no rule)" : ruleId) + " = \"", PairingValueKind.Plain),
      new(value, kind),
      new("\"", PairingValueKind.Plain),
    };
  }

  /// <summary>
  /// Neutral one-line label for the rule's selector -> target.
  /// </summary>
  private static string DescribeMatcher(ExternalDataPairingRuleSettings rule)
  {
    return rule is null
      ? "(not in the loaded profile policy)"
      : DescribeSelector(rule.Selector) + " -> " + DescribeTarget(rule.Target);
  }

  /// <summary>
  /// Produced-value verdict for this file.
  /// </summary>
  private static List<PairingTextSegment> DescribeResolvedValueSegments(
    DryRunPairingRuleReportDto entry,
    PairingValueKind kind)
  {
    // An unknown non-empty state falls to "no value". MULTIPLE_VALUES shows the full count but
    // lists at most three, so 5 values read "5 values:" followed by the first three.
    return entry.State switch
    {
      "VALUE_RESOLVED" =>
        new List<PairingTextSegment> { new("value ", PairingValueKind.Plain), new("\"" + entry.Value + "\"", kind) },
      "MULTIPLE_VALUES" =>
        new List<PairingTextSegment>
        {
          new((entry.Values?.Count ?? 0).ToString(CultureInfo.InvariantCulture) + " values: ", PairingValueKind.Plain),
          new(string.Join(", ", (entry.Values ?? new List<string>()).Take(3).Select(value => "\"" + value + "\"")), PairingValueKind.Possible),
        },
      "NOT_EVALUATED" =>
        new List<PairingTextSegment> { new("not evaluated (an earlier tier decided this file)", PairingValueKind.NotCompared) },
      null or "" =>
        new List<PairingTextSegment> { new("no verdict from the server", PairingValueKind.NotCompared) },
      _ =>
        new List<PairingTextSegment> { new("no value", PairingValueKind.Missing) },
    };
  }

  /// <summary>
  /// Outcome of the rule's when gate as the server reported it; the summary prose
  /// supplies context, so the verdict is a bare verb.
  /// </summary>
  private static string DescribeWhenOutcome(DryRunPairingRuleReportDto entry)
  {
    return entry.WhenSatisfied switch
    {
      null => "no when gate",
      false => "when gate not satisfied",
      true => "when gate satisfied",
    };
  }

  /// <summary>
  /// One line per <c>when</c> condition of the rule: what it expects and whether the
  /// sent envelope holds a value for its selector.
  /// </summary>
  private static string BuildWhenGateText(ExternalDataPairingRuleSettings rule, JObject envelope)
  {
    if (rule is null)
    {
      return "The server reported no deciding rule for this file.";
    }

    // A null or empty when list counts as no gate.
    if (rule.When is not { Count: > 0 } conditions)
    {
      return "No when gate: the rule matched on its selector alone.";
    }

    var lines = conditions.Select(condition =>
    {
      // An empty EqualsValue means only presence is expected, so the operator is not shown.
      string expected = string.IsNullOrEmpty(condition.EqualsValue)
        ? "present"
        : PairingPolicyCatalog.ConditionValueLabel(condition.Operator) + " \"" + condition.EqualsValue + "\"";
      IReadOnlyList<EnvelopeEvidence> matches = envelope is null
        ? Array.Empty<EnvelopeEvidence>()
        : FindEvidenceMatches(envelope, condition.Selector);
      // A match without a value is listed by its location instead.
      string result = matches.Count > 0
        ? "value present in the sent envelope (" + string.Join(", ", matches.Select(match => match.Value is null
          ? match.Location
          : "\"" + match.Value + "\"")) + ")"
        : "no value in the sent envelope";
      return DescribeSelector(condition.Selector) + " " + expected + " -> " + result;
    });
    return string.Join(Environment.NewLine, lines);
  }

  /// <summary>
  /// The rule's own selector comes first, then each when condition's selector. Null selectors are
  /// skipped, and the sequence is lazy.
  /// </summary>
  private static IEnumerable<ExternalDataPairingV2SelectorSettings> RuleSelectors(ExternalDataPairingRuleSettings rule)
  {
    if (rule.Selector is not null)
    {
      yield return rule.Selector;
    }

    if (rule.When is null)
    {
      yield break;
    }

    foreach (var condition in rule.When)
    {
      if (condition.Selector is not null)
      {
        yield return condition.Selector;
      }
    }
  }

  private static bool EnvelopeHasSelectorEvidence(JObject envelope, ExternalDataPairingV2SelectorSettings selector)
  {
    return FindEvidenceKeys(envelope, selector).Count > 0;
  }

  private static IReadOnlyList<string> FindEvidenceKeys(JObject envelope, ExternalDataPairingV2SelectorSettings selector)
  {
    return FindEvidenceMatches(envelope, selector).Select(match => match.Location).ToArray();
  }

  /// <summary>
  /// Where a selector's value sits in the sent envelope and its value, for the popups.
  /// Keys are filtered by the selector's source prefix and identity token; when nothing
  /// matches both, the token alone decides.
  /// </summary>
  private static IReadOnlyList<EnvelopeEvidence> FindEvidenceMatches(JObject envelope, ExternalDataPairingV2SelectorSettings selector)
  {
    if (envelope is null || selector is null)
    {
      return Array.Empty<EnvelopeEvidence>();
    }

    IReadOnlyList<EnvelopeEvidence> pool = EnumerateEnvelopeEvidence(
      envelope,
      EnvelopeIdentifierCandidatesKey,
      EnvelopeMetadataKey);
    if (pool.Count == 0)
    {
      return Array.Empty<EnvelopeEvidence>();
    }

    string source = SelectorSourcePrefix(selector);
    string token = SelectorIdentityToken(selector);
    // A null source prefix or token means that filter is skipped. With both null, every entry in
    // the pool matches.
    var matches = pool
      .Where(key => source is null || key.Location.StartsWith(source + ".", StringComparison.OrdinalIgnoreCase))
      .Where(key => token is null || key.Location.Contains(token, StringComparison.OrdinalIgnoreCase))
      .ToList();
    // When the source prefix and the token together match nothing, the token alone is tried
    // against every entry. A null token skips this retry, so a source that matches nothing yields
    // no evidence.
    if (matches.Count == 0 && token is not null)
    {
      matches = pool.Where(key => key.Location.Contains(token, StringComparison.OrdinalIgnoreCase)).ToList();
    }

    // A location can appear under both collections. Identifier candidates are enumerated first, so
    // theirs is the entry kept.
    return matches
      .GroupBy(match => match.Location, StringComparer.Ordinal)
      .Select(group => group.First())
      .ToArray();
  }

  private static IReadOnlyList<EnvelopeEvidence> FindCandidateEvidence(JObject envelope)
  {
    return envelope is null
      ? Array.Empty<EnvelopeEvidence>()
      : EnumerateEnvelopeEvidence(envelope, EnvelopeIdentifierCandidatesKey)
          .Where(match => match.Value is not null)
          .ToArray();
  }

  /// <summary>
  /// Keyed envelope entries -- location plus a scalar preview -- from the given
  /// collections under <c>sourceExtractors</c> (e.g. <c>sourceExtractors.identifierCandidates</c>
  /// and <c>sourceExtractors.metadata</c>). These feed the grid's identifier / metadata lines.
  /// </summary>
  private static IReadOnlyList<EnvelopeEvidence> EnumerateEnvelopeEvidence(
    JObject envelope,
    params string[] collections)
  {
    var keys = new List<EnvelopeEvidence>();
    // A missing or non-object sourceExtractors gives an empty list. A missing or non-object
    // collection is skipped. Output order follows the collections argument, then property order.
    if (envelope["sourceExtractors"] is not JObject extractors)
    {
      return keys;
    }

    foreach (var collection in collections)
    {
      if (extractors[collection] is not JObject values)
      {
        continue;
      }

      foreach (var property in values.Properties())
      {
        if (property.Name.Equals(PairingDiagnosticKey, StringComparison.Ordinal))
        {
          // Public pairing diagnostics are sender bookkeeping, not file metadata.
          continue;
        }

        int separator = property.Name.IndexOf('.');
        // A name with no dot, a leading dot or a trailing dot is kept whole. FindEvidenceMatches
        // later tests the text before the first dot against the selector's source prefix.
        string location = separator <= 0 || separator >= property.Name.Length - 1
          ? property.Name
          : property.Name.Substring(0, separator) + "." + property.Name.Substring(separator + 1);
        keys.Add(new EnvelopeEvidence(location, FormatEvidenceValue(property.Value)));
      }
    }

    return keys;
  }

  /// <summary>
  /// Scalar preview of an envelope value: JValue text as-is, arrays as up to three
  /// comma-joined items, objects as their "value" member.
  /// </summary>
  private static string FormatEvidenceValue(JToken token)
  {
    if (token is null)
    {
      return null;
    }

    switch (token)
    {
      case JValue scalar:
        return ShortenEvidenceValue(scalar.ToString());
      // Object items contribute their "value" member. Items that shorten to null are dropped
      // before the first three are kept, and an array with none left gives null.
      case JArray items:
        var parts = items
          .Select(item => item is JObject itemObject ? itemObject["value"]?.ToString() : item.ToString())
          .Select(ShortenEvidenceValue)
          .Where(part => part is not null)
          .Take(3)
          .ToList();
        return parts.Count != 0 ? string.Join(", ", parts) : null;
    }

    // An object without a non-blank "value" member, and any other token kind, is previewed as
    // compact JSON.
    string member = token is JObject obj ? obj["value"]?.ToString() : null;
    return !string.IsNullOrWhiteSpace(member)
      ? ShortenEvidenceValue(member)
      : ShortenEvidenceValue(token.ToString(Newtonsoft.Json.Formatting.None));
  }
}
