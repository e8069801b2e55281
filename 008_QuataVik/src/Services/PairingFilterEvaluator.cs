/*
 * Decides whether one pairing envelope should be skipped. Filter rules are sorted by rule id, and
 * the first one whose every condition holds produces a Skip decision; otherwise the result is
 * Keep. Each condition resolves its selector to scalar strings taken from the envelope's
 * sourceExtractors object and requires exactly one distinct value. That value can be narrowed by
 * an extract regex and is then compared using the condition's operator. A missing, ambiguous,
 * malformed or timed-out step makes the condition false instead of throwing, so a filter fires
 * only on unambiguous evidence.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// Evaluates a v2 pairing policy's <c>filter</c> predicates against a pairing envelope. A file is
/// rejected by the first filter (in rule-id order) whose conditions all hold.
/// </summary>
internal static class PairingFilterEvaluator
{
    /// <summary>
    /// CollectValues stops at one past this cap, so it returns at most nine distinct values.
    /// </summary>
    private const int MaxResolvedValues = 8;

    /// <summary>
    /// Shared by the operator regex and the extract regex. A match that runs longer than this
    /// counts as a non-match.
    /// </summary>
    private static readonly TimeSpan RegexTimeout = TimeSpan.FromMilliseconds(250);

    internal static FilterDecision Evaluate(ExternalDataPairingSettings? pairing, JObject? envelope)
        => Evaluate(pairing?.Rules, envelope);

    /// <param name="rules">
    /// The policy's flat rule area, or <c>null</c> when there is none.
    /// </param>
    internal static FilterDecision Evaluate(IEnumerable<ExternalDataPairingRuleSettings>? rules, JObject? envelope)
    {
        // Ordinal order decides precedence by character codes, not by number, so "filter-10" is
        // tried before "filter-2".
        var filters = (rules ?? Array.Empty<ExternalDataPairingRuleSettings>())
            .Where(rule => rule.IsFilter)
            .OrderBy(rule => rule.RuleId, StringComparer.Ordinal)
            .ToList();
        // Without filters, or without an envelope to judge, the file is always kept.
        if (filters.Count == 0 || envelope == null)
        {
            return FilterDecision.Keep();
        }

        foreach (var filter in filters)
        {
            if (AllConditionsHold(filter, envelope))
            {
                // A filter with a null id still skips the file, and the decision is labelled with
                // a placeholder id.
                return FilterDecision.Skip(filter.RuleId ?? "(unnamed filter)");
            }
        }

        return FilterDecision.Keep();
    }

    private static bool AllConditionsHold(ExternalDataPairingRuleSettings filter, JObject envelope)
    {
        var conditions = filter.When ?? Array.Empty<ExternalDataPairingV2ConditionSettings>();
        // A filter with no conditions never fires. Otherwise an empty list would vacuously hold
        // and skip every file.
        if (conditions.Count == 0)
        {
            return false;
        }

        foreach (var condition in conditions)
        {
            // An incomplete condition makes the whole filter false, not just this one check.
            if (condition?.Selector == null || condition.EqualsValue == null)
            {
                return false;
            }

            if (!TryResolveConditionValue(condition.Selector, envelope, out var value))
            {
                return false;
            }

            if (!ConditionMatches(condition, value))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Tests one resolved candidate value against a condition. Non-string value types are delegated to
    /// the catalog's typed comparison; string values use ordinal semantics.
    /// </summary>
    private static bool ConditionMatches(ExternalDataPairingV2ConditionSettings condition, string value)
    {
        var expected = condition.EqualsValue;
        // Any selector whose catalog value type is not "string" is compared by the catalog, and
        // the operators below are never used for it.
        var valueType = PairingPolicyCatalog.ResolveValueType(condition.Selector);
        if (!string.Equals(valueType, "string", StringComparison.Ordinal))
        {
            return PairingPolicyCatalog.MatchesTyped(valueType, condition.Operator, value, expected);
        }

        // A null or empty operator means equals, and an unknown operator never matches. For
        // length, NumberStyles.None rejects signs and spaces: "8" matches "ABCD1234", while "+8"
        // never parses.
        return (condition.Operator ?? "equals") switch
        {
            "equals" or "" => string.Equals(value, expected, StringComparison.Ordinal),
            "notEquals" => !string.Equals(value, expected, StringComparison.Ordinal),
            "contains" => value.Contains(expected, StringComparison.Ordinal),
            "startsWith" => value.StartsWith(expected, StringComparison.Ordinal),
            "endsWith" => value.EndsWith(expected, StringComparison.Ordinal),
            "length" => int.TryParse(expected, NumberStyles.None, CultureInfo.InvariantCulture, out var length)
                        && value.Length == length,
            "regex" => IsRegexMatch(value, expected),
            _ => false
        };
    }

    private static bool IsRegexMatch(string value, string pattern)
    {
        try
        {
            return Regex.IsMatch(value, pattern, RegexOptions.CultureInvariant, RegexTimeout);
        }
        catch (ArgumentException)
        {
            // Malformed pattern: deterministic non-match, never an exception at runtime.
            return false;
        }
        catch (RegexMatchTimeoutException)
        {
            // Pathological pattern against a long candidate string.
            return false;
        }
    }

    private static bool TryResolveConditionValue(ExternalDataPairingV2SelectorSettings selector, JObject envelope, out string value)
    {
        value = string.Empty;
        var candidates = CollectValues(selector, envelope);
        // Values are de-duplicated before counting. If a signature's format and detectedFormat are
        // both "DICOM", they resolve to one value; two different values fail the condition.
        if (candidates.Count == 0 || candidates.Count > 1)
        {
            // Ambiguous or absent: fail closed, the condition treats the file as not matching.
            return false;
        }

        return TryApplyExtract(selector.Extract, candidates[0], out value);
    }

    private static List<string> CollectValues(ExternalDataPairingV2SelectorSettings selector, JObject envelope)
    {
        var rawValues = new HashSet<string>(StringComparer.Ordinal);
        // A missing or non-object node becomes null here, so every lookup below yields a null
        // token, and AddScalars adds nothing for it.
        var extractors = envelope["sourceExtractors"] as JObject;
        var candidates = extractors?["identifierCandidates"] as JObject;
        var metadata = extractors?["metadata"] as JObject;
        switch (selector.Kind)
        {
            case "identifierCandidate":
                // A null Field reads the empty-string key. A null Keyword makes the lookup key
                // just "dicom.".
                AddScalars(candidates?[selector.Field ?? string.Empty], rawValues);
                break;
            case "dicomTag":
                AddScalars(candidates?["dicom." + selector.Keyword], rawValues);
                break;
            case "filename":
                AddScalars(metadata?["filepath.fileName"], rawValues);
                break;
            case "folder":
                AddScalars(metadata?["filepath.parentFolderName"], rawValues);
                break;
            case "path":
                AddScalars(metadata?["filepath.fullPath"], rawValues);
                break;
            case "filesystemField":
                AddScalars(metadata?["filepath." + selector.Field], rawValues);
                break;
            case "signature":
                AddScalars(metadata?["signature.format"], rawValues);
                AddScalars(metadata?["signature.detectedFormat"], rawValues);
                break;
        }

        // One more than the cap, so a caller can still tell a single value from several.
        return rawValues
            .Take(MaxResolvedValues + 1)
            .ToList();
    }

    private static void AddScalars(JToken? token, HashSet<string> values)
    {
        switch (token)
        {
            // Only these four scalar token types count; nulls and objects are ignored, as is blank
            // text. Arrays are walked recursively, so nested arrays contribute all of their leaf
            // scalars.
            case JValue { Type: JTokenType.String or JTokenType.Integer or JTokenType.Float or JTokenType.Boolean } scalar:
                var text = scalar.ToString();
                if (!string.IsNullOrWhiteSpace(text))
                {
                    values.Add(text);
                }

                break;
            case JArray array:
                foreach (var item in array)
                {
                    AddScalars(item, values);
                }

                break;
        }
    }

    /// <returns>
    /// <c>false</c> when the extract pattern is syntactically invalid, the regex engine hits its
    /// timeout, the pattern does not match, or the requested group did not capture: extraction then
    /// reports not-found rather than a value the policy did not ask for.
    /// </returns>
    private static bool TryApplyExtract(ExternalDataPairingV2ExtractSettings? extract, string candidate, out string value)
    {
        value = candidate;
        // Without a pattern the candidate passes through unchanged.
        if (extract == null || string.IsNullOrWhiteSpace(extract.Pattern))
        {
            return true;
        }

        Regex regex;
        try
        {
            regex = new Regex(
                extract.Pattern,
                RegexOptions.CultureInvariant,
                RegexTimeout);
        }
        catch (ArgumentException)
        {
            return false;
        }

        try
        {
            var match = regex.Match(candidate);
            if (!match.Success)
            {
                return false;
            }

            // An empty Value returns the whole match; otherwise Value names a group. For example,
            // pattern "(?<id>\d+)" with Value "id" on "P-0042" yields "0042". An unknown group
            // name gives a group that did not succeed, so extraction fails.
            if (string.IsNullOrEmpty(extract.Value))
            {
                value = match.Value;
                return true;
            }

            var group = match.Groups[extract.Value];
            if (group == null || !group.Success)
            {
                return false;
            }

            value = group.Value;
            return true;
        }
        catch (RegexMatchTimeoutException)
        {
            return false;
        }
    }

    /// <summary>
    /// Detail is set only through Keep's optional argument; a Skip decision carries just the rule
    /// id that fired.
    /// </summary>
    internal sealed record FilterDecision(bool ShouldSkip, string? RuleId, string? Detail)
    {
        internal static FilterDecision Keep(string? detail = null) => new(false, null, detail);

        internal static FilterDecision Skip(string ruleId) => new(true, ruleId, null);
    }
}
