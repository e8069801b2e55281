/*
 * Checks a data-pairing policy on the device and collects every problem as a plain-language issue
 * instead of stopping at the first one. It also turns a server INVALID_PAIRING_RULES rejection
 * string into a readable sentence. Validate runs the policy-wide checks first (version,
 * normalization, resolution), then the target allowlist, the rule count and rule-id uniqueness,
 * then each rule in order, which fans out into selector, capture-block, condition and target
 * checks. Every helper appends to one issue list passed down from Validate, tagging each issue
 * with the rule's zero-based index and id, or nulls for policy-level problems. Limits, kind names
 * and value parsing come from PairingPolicyCatalog, while regex validity is decided here by
 * constructing a .NET Regex.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// A pre-flight check for a data-pairing policy, run on-device before it is
/// saved or sent, so a mistake is reported in plain language instead of
/// arriving as an <c>INVALID_PAIRING_RULES</c> rejection from the export
/// server.
/// </summary>
/// <remarks>
/// The rules are checked against the catalog in <see cref="PairingPolicyCatalog"/>.
/// </remarks>
internal static class PairingPolicyValidator
{
    /// <summary>The longest regex pattern the contract accepts, in characters.</summary>
    internal const int MaxRegexPatternLength = 512;

    /// <summary>
    /// Checks a pairing policy and returns every problem found, in the order the
    /// operator reads the policy. An empty list means the policy passed.
    /// </summary>
    /// <remarks>
    /// A <see langword="null"/> argument means there is nothing to submit at all,
    /// which the contract reports as one issue.
    /// </remarks>
    internal static IReadOnlyList<PairingPolicyIssue> Validate(ExternalDataPairingSettings? pairing)
    {
        // A fresh list per call; the helpers only append to it, so the issue order is the order in
        // which these checks run.
        var issues = new List<PairingPolicyIssue>();
        // A missing policy yields exactly one issue and stops, since none of the later checks has
        // anything to read.
        if (pairing is null)
        {
            issues.Add(new PairingPolicyIssue("There is no pairing policy to check.", null, null));
            return issues;
        }

        // Null rule and allowlist collections are treated as empty, so the loops below run zero
        // times and an absent allowlist is reported the same way as an empty one.
        var rules = pairing.Rules ?? Array.Empty<ExternalDataPairingRuleSettings>();
        var allowlist = pairing.TargetAllowlist ?? Array.Empty<ExternalDataPairingV2TargetSettings>();

        // The content-version comparison runs only when the declared version is supported, so an
        // unsupported version gives one issue, not two; otherwise ResolvePolicyVersion derives the
        // version the rules need and any difference from the declared one is reported.
        if (!PairingPolicyCatalog.IsSupportedPolicyVersion(pairing.Version))
        {
            issues.Add(new PairingPolicyIssue(
                $"The pairing policy version is {pairing.Version}; the server accepts only versions " +
                $"{2}, {3}, or {4}.",
                null,
                null));
        }
        else if (pairing.Version != PairingPolicyCatalog.ResolvePolicyVersion(rules))
        {
            issues.Add(new PairingPolicyIssue(
                $"The policy content requires version {PairingPolicyCatalog.ResolvePolicyVersion(rules)}, but it declares {pairing.Version}.",
                null,
                null));
        }

        // Missing and wrong modes are separate branches so the message can say which happened; the
        // comparison is ordinal, so a mode differing only in letter case is reported as wrong.
        if (pairing.Normalization is null)
        {
            issues.Add(new PairingPolicyIssue(
                $"The normalization mode is missing; the server accepts only \"{PairingPolicyCatalog.NormalizationMode}\".",
                null,
                null));
        }
        else if (!string.Equals(pairing.Normalization.Mode, PairingPolicyCatalog.NormalizationMode, StringComparison.Ordinal))
        {
            issues.Add(new PairingPolicyIssue(
                $"The normalization mode is \"{pairing.Normalization.Mode}\"; the server accepts only \"{PairingPolicyCatalog.NormalizationMode}\".",
                null,
                null));
        }

        if (pairing.Resolution is null)
        {
            issues.Add(new PairingPolicyIssue(
                $"The resolution mode is missing; the server accepts only \"{PairingPolicyCatalog.ResolutionMode}\".",
                null,
                null));
        }
        else if (!string.Equals(pairing.Resolution.Mode, PairingPolicyCatalog.ResolutionMode, StringComparison.Ordinal))
        {
            issues.Add(new PairingPolicyIssue(
                $"The resolution mode is \"{pairing.Resolution.Mode}\"; the server accepts only \"{PairingPolicyCatalog.ResolutionMode}\".",
                null,
                null));
        }

        // Allowlist problems are listed before any rule problem; the same allowlist is passed to
        // each rule later so its target can be looked up.
        ValidateAllowlist(allowlist, issues);

        // Going over the rule limit does not stop the run; every rule is still checked below, so
        // the operator also sees the remaining problems.
        if (rules.Count > PairingPolicyCatalog.MaxRules)
        {
            issues.Add(new PairingPolicyIssue(
                $"The policy has {rules.Count} rules; the server accepts at most {PairingPolicyCatalog.MaxRules}.",
                null,
                null));
        }

        // Duplicate ids are found in one pass over all rules before any per-rule check, so those
        // issues appear ahead of the rules they concern.
        ValidateDuplicateRuleIds(rules, issues);

        for (var index = 0; index < rules.Count; index++)
        {
            // Passes the zero-based index; ValidateRule turns it into a one-based position in its
            // messages.
            ValidateRule(rules[index], index, allowlist, issues);
        }

        return issues;
    }

    /// <summary>
    /// Extracts the readable detail from a server rejection of the pairing policy
    /// (<c>INVALID_PAIRING_RULES</c>), or returns <see langword="null"/> when
    /// <paramref name="rawMessage"/> is not such a rejection.
    /// </summary>
    internal static string? DescribeServerRejection(string? rawMessage)
    {
        // Blank input cannot contain the error code, so it is treated as not a pairing rejection.
        if (string.IsNullOrWhiteSpace(rawMessage))
        {
            return null;
        }

        var message = rawMessage!;
        // The code may appear in any letter case; markerIndex is where it starts and is used both
        // to look for JSON before it and to read text after it.
        var markerIndex = message.IndexOf(
            PairingPolicyCatalog.InvalidPairingRulesErrorCode,
            StringComparison.OrdinalIgnoreCase);
        if (markerIndex < 0)
        {
            return null;
        }

        var detail = ExtractServerDetail(message, markerIndex);
        // When no detail can be read, a fixed generic sentence is returned rather than null,
        // because null already means the message is not this rejection.
        return detail is null
            ? "The server rejected the pairing policy (INVALID_PAIRING_RULES). Review the rules: one of them does not follow the pairing contract."
            : $"The server rejected the pairing policy ({PairingPolicyCatalog.InvalidPairingRulesErrorCode}): {detail}";
    }

    // -- Target allowlist -----------------------------------------------------

    private static void ValidateAllowlist(
        IReadOnlyList<ExternalDataPairingV2TargetSettings> allowlist,
        List<PairingPolicyIssue> issues)
    {
        // An empty allowlist is one issue and ends the allowlist check; any rule target that
        // reaches the membership test will then fail it.
        if (allowlist.Count == 0)
        {
            issues.Add(new PairingPolicyIssue("The target allowlist is empty; the server requires at least one allowed target.", null, null));
            return;
        }

        // Holds the first copy of each accepted entry; only entries with a known kind get here, so
        // invalid entries are never compared for duplicates.
        var seen = new List<ExternalDataPairingV2TargetSettings>();
        foreach (var entry in allowlist)
        {
            // A null entry gets the same wording as a blank kind, since to the operator both are
            // entries without a kind.
            if (entry is null)
            {
                issues.Add(new PairingPolicyIssue(
                    "The target allowlist has an entry with no kind; every entry needs a supported target kind (PersonalId, IdExternal, ClientIdentifier).",
                    null,
                    null));
                continue;
            }

            var kind = entry.Kind;
            if (string.IsNullOrWhiteSpace(kind))
            {
                issues.Add(new PairingPolicyIssue(
                    "The target allowlist has an entry with no kind; every entry needs a supported target kind (PersonalId, IdExternal, ClientIdentifier).",
                    null,
                    null));
                continue;
            }

            // An unknown kind ends the checks for this entry, skipping the type-code and duplicate
            // tests that only make sense for a recognized kind.
            if (!PairingPolicyCatalog.IsKnownTargetKind(kind))
            {
                issues.Add(new PairingPolicyIssue(
                    $"The target allowlist contains \"{kind}\", which is not a supported target kind (PersonalId, IdExternal, ClientIdentifier).",
                    null,
                    null));
                continue;
            }

            // The two type-code checks exclude each other and neither skips the duplicate test, so
            // one entry can yield a type-code issue and a duplicate issue.
            if (PairingPolicyCatalog.TargetRequiresTypeCode(kind) && string.IsNullOrWhiteSpace(entry.TypeCode))
            {
                issues.Add(new PairingPolicyIssue(
                    $"The target allowlist entry {PairingPolicyCatalog.TargetKindClientIdentifier} needs a type code; " +
                    "it must match exactly one active client identifier type.",
                    null,
                    null));
            }

            if (!PairingPolicyCatalog.TargetRequiresTypeCode(kind) && !string.IsNullOrWhiteSpace(entry.TypeCode))
            {
                issues.Add(new PairingPolicyIssue(
                    $"The target allowlist entry \"{kind}\" must not carry a type code; only {PairingPolicyCatalog.TargetKindClientIdentifier} takes one.",
                    null,
                    null));
            }

            // SameTarget compares kind and type code ordinally, so two entries of the same kind
            // with type codes "A" and "B" are distinct, while a later "A" is reported; each extra
            // copy gives its own issue.
            if (seen.Any(existing => SameTarget(existing, entry)))
            {
                issues.Add(new PairingPolicyIssue(
                    $"The target allowlist lists {DescribeTarget(entry)} more than once; entries must be unique.",
                    null,
                    null));
                continue;
            }

            seen.Add(entry);
        }
    }

    // -- Rules ----------------------------------------------------------------

    private static void ValidateDuplicateRuleIds(IReadOnlyList<ExternalDataPairingRuleSettings> rules, List<PairingPolicyIssue> issues)
    {
        // Maps each rule id to the index of its first occurrence; ordinal comparison means ids
        // differing only in case count as different.
        var seen = new Dictionary<string, int>(StringComparer.Ordinal);
        for (var index = 0; index < rules.Count; index++)
        {
            var ruleId = rules[index].RuleId;
            // Blank ids are skipped because ValidateRule reports each one; counting them here
            // would also flag every pair of blank ids as duplicates.
            if (string.IsNullOrWhiteSpace(ruleId))
            {
                continue;
            }

            // Later copies are compared with the first, never with each other: ids a, b, a, a give
            // "positions 1 and 3" and "positions 1 and 4", each issue attached to the later rule.
            if (seen.TryGetValue(ruleId, out var firstIndex))
            {
                issues.Add(new PairingPolicyIssue(
                    $"Rules at positions {firstIndex + 1} and {index + 1} share the same rule id \"{ruleId}\"; rule ids must be unique.",
                    index,
                    ruleId));
                continue;
            }

            seen.Add(ruleId, index);
        }
    }

    /// <summary>
    /// Skip filters and candidate rules follow different contracts: filters get only their own
    /// restrictions and the condition checks, while candidates also need a priority, a selector and
    /// an allowlisted target.
    /// </summary>
    private static void ValidateRule(
        ExternalDataPairingRuleSettings rule,
        int index,
        IReadOnlyList<ExternalDataPairingV2TargetSettings> allowlist,
        List<PairingPolicyIssue> issues)
    {
        // Blank ids become null so every issue from this rule carries a real id or none; the label
        // then falls back to the one-based position, so index 2 reads "The rule at position 3".
        var ruleId = string.IsNullOrWhiteSpace(rule.RuleId) ? null : rule.RuleId;
        var location = ruleId is null ? $"The rule at position {index + 1}" : $"Rule \"{ruleId}\"";
        if (ruleId is null)
        {
            issues.Add(new PairingPolicyIssue($"{location} has no rule id; every rule needs a unique, non-blank rule id.", index, ruleId));
        }

        // This branch returns after its own checks, so the kind, priority, selector and target
        // checks below apply only to non-filter rules.
        if (rule.IsFilter)
        {
            // Each forbidden member is its own issue, so a filter that sets a target, a priority
            // and a selector gets three.
            if (rule.Target is not null)
            {
                issues.Add(new PairingPolicyIssue($"{location} is a skip filter, so it must not name a target; conditions alone decide what is skipped.", index, ruleId));
            }

            if (rule.Priority is not null)
            {
                issues.Add(new PairingPolicyIssue($"{location} is a skip filter, so it takes no priority; filters combine with OR and are evaluated before tiers.", index, ruleId));
            }

            if (rule.Selector is not null)
            {
                issues.Add(new PairingPolicyIssue($"{location} is a skip filter, so it takes no selector; each condition carries its own.", index, ruleId));
            }

            if ((rule.When ?? Array.Empty<ExternalDataPairingV2ConditionSettings>()).Count == 0)
            {
                issues.Add(new PairingPolicyIssue($"{location} is a skip filter without conditions; add at least one so it cannot skip every file.", index, ruleId));
            }

            // Filter conditions go through the same selector, operator and value checks as
            // candidate rule conditions.
            ValidateConditions(rule, location, index, ruleId, issues);
            return;
        }

        // A null kind is accepted as a candidate rule; any other unrecognized kind ends this
        // rule's checks, since its remaining requirements are unknown.
        if (rule.Kind is not null && !string.Equals(rule.Kind, PairingPolicyCatalog.CandidateRuleKind, StringComparison.Ordinal))
        {
            issues.Add(new PairingPolicyIssue(
                $"{location} has kind \"{rule.Kind}\"; supported kinds are {PairingPolicyCatalog.CandidateRuleKind} and {PairingPolicyCatalog.FilterRuleKind}.",
                index,
                ruleId));
            return;
        }

        // Priority must be present and at least 1; a priority of 0 or -3 falls into the second
        // branch.
        if (rule.Priority is null)
        {
            issues.Add(new PairingPolicyIssue($"{location} has no priority; give it a positive whole number (lower runs first).", index, ruleId));
        }
        else if (rule.Priority <= 0)
        {
            issues.Add(new PairingPolicyIssue($"{location} has priority {rule.Priority}; priorities must be positive whole numbers (lower runs first).", index, ruleId));
        }

        // The rule's own selector, then its conditions, then its target are checked, which is also
        // the order their issues appear in.
        ValidateSelector(rule.Selector, location, index, ruleId, issues);
        ValidateConditions(rule, location, index, ruleId, issues);
        ValidateTarget(rule.Target, location, index, ruleId, allowlist, issues);
    }

    // -- Conditions -----------------------------------------------------------

    private static void ValidateConditions(
        ExternalDataPairingRuleSettings rule,
        string location,
        int index,
        string? ruleId,
        List<PairingPolicyIssue> issues)
    {
        // Null is read as no conditions; for a candidate rule that is allowed, since only filters
        // require at least one.
        var conditions = rule.When ?? Array.Empty<ExternalDataPairingV2ConditionSettings>();
        // Exceeding the limit is reported once, but every condition is still checked.
        if (conditions.Count > PairingPolicyCatalog.MaxWhenConditions)
        {
            issues.Add(new PairingPolicyIssue(
                $"{location} has {conditions.Count} when conditions; the server accepts at most {PairingPolicyCatalog.MaxWhenConditions}.",
                index,
                ruleId));
        }

        for (var conditionIndex = 0; conditionIndex < conditions.Count; conditionIndex++)
        {
            var condition = conditions[conditionIndex];
            // Builds a label such as Rule "r1" (when condition 2), numbered from one, that every
            // issue for this condition starts with.
            var conditionLocation = $"{location} (when condition {conditionIndex + 1})";
            if (condition is null)
            {
                issues.Add(new PairingPolicyIssue($"{conditionLocation} is empty; every when condition needs a selector and the exact value to compare.", index, ruleId));
                continue;
            }

            ValidateSelector(condition.Selector, conditionLocation, index, ruleId, issues);

            // operatorKnown gates the typed-value parse at the end, so an operator already
            // reported as unsupported does not also produce a value-type issue.
            var operatorKnown = PairingPolicyCatalog.ConditionOperators.Contains(condition.Operator, StringComparer.Ordinal);
            // The comparison type comes from the condition's selector; any type other than the
            // catalog's string type counts as typed.
            var valueType = PairingPolicyCatalog.ResolveValueType(condition.Selector);
            var typedSelector = !string.Equals(valueType, PairingPolicyCatalog.StringValueType, StringComparison.Ordinal);

            // At most one operator issue per condition: unsupported first, then an ordering
            // operator on a string selector, then a text-only operator on a typed selector.
            if (!PairingPolicyCatalog.IsSupportedConditionOperator(condition.Operator))
            {
                issues.Add(new PairingPolicyIssue(
                    $"{conditionLocation} uses the unsupported operator \"{condition.Operator}\"; use one of {string.Join(", ", PairingPolicyCatalog.ConditionOperators)}.",
                    index,
                    ruleId));
            }
            else if (PairingPolicyCatalog.IsOrderingOperator(condition.Operator) && !typedSelector)
            {
                issues.Add(new PairingPolicyIssue(
                    $"{conditionLocation} uses \"{condition.Operator}\", which compares numbers or dates; give its selector a capture group with a non-string type first.",
                    index,
                    ruleId));
            }
            else if (PairingPolicyCatalog.IsStringOnlyOperator(condition.Operator) && typedSelector)
            {
                issues.Add(new PairingPolicyIssue(
                    $"{conditionLocation} uses \"{condition.Operator}\", which works on text only; the selector compares a {valueType} capture group.",
                    index,
                    ruleId));
            }

            // Without a value none of the value checks below can run, so this condition ends here.
            if (condition.EqualsValue is null)
            {
                issues.Add(new PairingPolicyIssue($"{conditionLocation} is missing \"equals\"; every when condition needs the exact value to compare.", index, ruleId));
                continue;
            }

            // NumberStyles.None accepts digits only, so "12" passes while "-1", "+12", " 12" and
            // "1,000" fail, as does any number too large for an int.
            if (string.Equals(condition.Operator, PairingPolicyCatalog.LengthOperator, StringComparison.Ordinal)
                && !int.TryParse(condition.EqualsValue, NumberStyles.None, CultureInfo.InvariantCulture, out _))
            {
                issues.Add(new PairingPolicyIssue(
                    $"{conditionLocation} uses the {PairingPolicyCatalog.LengthOperator} operator, so \"equals\" must be a non-negative whole number.",
                    index,
                    ruleId));
                continue;
            }

            // Regex values follow the same rules as capture patterns; an empty string fails
            // because DescribeRegexProblem rejects empty patterns.
            if (string.Equals(condition.Operator, PairingPolicyCatalog.RegexOperator, StringComparison.Ordinal)
                && !IsUsableRegex(condition.EqualsValue))
            {
                issues.Add(new PairingPolicyIssue(
                    $"{conditionLocation} uses the {PairingPolicyCatalog.RegexOperator} operator, so \"equals\" must be a valid regular expression of at most {PairingPolicyValidator.MaxRegexPatternLength} characters.",
                    index,
                    ruleId));
                continue;
            }

            // Only a typed selector with a known operator has its value parsed, through
            // TryParseValue for that selector's type; string selectors accept any text.
            if (typedSelector
                && operatorKnown
                && !PairingPolicyCatalog.TryParseValue(valueType, condition.EqualsValue, out _))
            {
                issues.Add(new PairingPolicyIssue(
                    $"{conditionLocation} compares {valueType} values, so \"equals\" must be a valid {valueType} value.",
                    index,
                    ruleId));
            }
        }
    }

    /// <summary>Longest the device waits for a pattern before treating one as failed.</summary>
    internal static TimeSpan RegexTimeout => TimeSpan.FromMilliseconds(250);

    /// <summary>
    /// Explains why a regular expression fails the catalog's regex safety rules, or
    /// returns null when it is usable. A pattern is refused when it is empty, longer
    /// than <see cref="MaxRegexPatternLength"/>, or not a valid regular expression.
    /// </summary>
    internal static string? DescribeRegexProblem(string pattern)
    {
        // IsNullOrEmpty rather than IsNullOrWhiteSpace: a whitespace-only pattern goes on to the
        // parse, and callers decide separately whether blank is allowed.
        if (string.IsNullOrEmpty(pattern))
        {
            return "the pattern is empty";
        }

        // Length counts UTF-16 chars, so a pattern of exactly MaxRegexPatternLength passes and one
        // char more fails.
        if (pattern.Length > PairingPolicyValidator.MaxRegexPatternLength)
        {
            return $"the pattern is longer than {PairingPolicyValidator.MaxRegexPatternLength} characters";
        }

        try
        {
            // Constructing the Regex parses the pattern and throws ArgumentException when it is
            // malformed; the instance is discarded, as only the parse outcome matters.
            _ = new Regex(
                pattern,
                RegexOptions.CultureInvariant,
                matchTimeout: PairingPolicyValidator.RegexTimeout);
            return null;
        }
        catch (ArgumentException exception)
        {
            // The framework's parse message becomes the explanation, so its wording comes from
            // .NET rather than this file.
            return exception.Message;
        }
    }

    private static bool IsUsableRegex(string pattern) => PairingPolicyValidator.DescribeRegexProblem(pattern) is null;

    // -- Selectors ------------------------------------------------------------

    private static void ValidateSelector(
        ExternalDataPairingV2SelectorSettings? selector,
        string location,
        int ruleIndex,
        string? ruleId,
        List<PairingPolicyIssue> issues)
    {
        // Binds every issue to the owning rule's index and id; condition selectors pass their
        // condition label as location but still the rule's index.
        void Add(string message) => issues.Add(new PairingPolicyIssue(message, ruleIndex, ruleId));

        // A missing selector, a blank kind and an unknown kind each return early, so neither the
        // kind-specific checks nor the capture block are examined.
        if (selector is null)
        {
            Add($"{location} has no selector; every rule needs a selector that names the value to read.");
            return;
        }

        var kind = selector.Kind;
        if (string.IsNullOrWhiteSpace(kind))
        {
            Add($"{location} has no selector kind; supported kinds: {PairingPolicyValidator.JoinKinds()}.");
            return;
        }

        if (!PairingPolicyCatalog.IsKnownSelectorKind(kind))
        {
            Add($"{location} uses selector kind \"{kind}\", which is not supported. Supported kinds: {PairingPolicyValidator.JoinKinds()}.");
            return;
        }

        // Each case checks the members its kind uses; a known kind without a case here goes
        // straight to the capture-block check.
        switch (kind)
        {
            case PairingPolicyCatalog.DicomTagKind:
                // A blank keyword and a malformed one get different messages; the format test
                // itself is IsValidDicomKeyword.
                if (string.IsNullOrWhiteSpace(selector.Keyword))
                {
                    Add($"{location} uses a {PairingPolicyCatalog.DicomTagKind} selector but has no keyword; provide the DICOM keyword, for example PatientID.");
                }
                else if (!PairingPolicyCatalog.IsValidDicomKeyword(selector.Keyword))
                {
                    Add($"{location} selects DICOM tag \"{selector.Keyword}\"; the keyword must start with a letter and contain only letters and digits (for example PatientID).");
                }

                break;

            // Closed-list fields share ValidateClosedField, which reports a blank value or one not
            // in the allowed list.
            case PairingPolicyCatalog.VixWinFieldKind:
                ValidateClosedField(
                    selector.Field,
                    PairingPolicyCatalog.VixWinFields,
                    "VixWin field",
                    "Supported fields",
                    location,
                    Add);
                break;

            case PairingPolicyCatalog.TiffTagKind:
                // The three TIFF members are checked independently, so one selector can yield up
                // to three issues.
                ValidateTiffRange(selector.Tag, PairingPolicyCatalog.MinTiffTag, PairingPolicyCatalog.MaxTiffTag, "tag", location, Add);
                ValidateTiffRange(selector.IfdIndex, PairingPolicyCatalog.MinTiffIfdIndex, PairingPolicyCatalog.MaxTiffIfdIndex, "IFD index", location, Add);
                ValidateTiffRange(selector.Type, PairingPolicyCatalog.MinTiffType, PairingPolicyCatalog.MaxTiffType, "type", location, Add);
                break;

            case PairingPolicyCatalog.SignatureKind:
                ValidateClosedField(
                    selector.Format,
                    PairingPolicyCatalog.SignatureFormats,
                    "signature format",
                    "Supported formats",
                    location,
                    Add);
                break;

            case PairingPolicyCatalog.FilesystemFieldKind:
                ValidateClosedField(
                    selector.Field,
                    PairingPolicyCatalog.FilesystemFields,
                    "filesystem field",
                    "Supported fields",
                    location,
                    Add);
                break;

            case PairingPolicyCatalog.IdentifierCandidateKind:
                ValidateClosedField(
                    selector.Field,
                    PairingPolicyCatalog.IdentifierCandidateFields,
                    "identifier candidate",
                    "Supported candidates",
                    location,
                    Add);
                break;

            // The sidecar checks are independent: extension, parser and pointer can each add an
            // issue for the same selector.
            case PairingPolicyCatalog.SidecarKind:
                if (string.IsNullOrWhiteSpace(selector.Extension))
                {
                    Add($"{location} uses a {PairingPolicyCatalog.SidecarKind} selector but has no extension; the extension must start with a dot followed by letters or digits (for example .json).");
                }
                else if (!PairingPolicyCatalog.IsValidSidecarExtension(selector.Extension))
                {
                    Add($"{location} uses sidecar extension \"{selector.Extension}\"; the extension must start with a dot followed by letters or digits (for example .json).");
                }

                // Only the first entry of SidecarParsers is accepted, compared ordinally; a null
                // parser fails this test too.
                if (!string.Equals(selector.Parser, PairingPolicyCatalog.SidecarParsers[0], StringComparison.Ordinal))
                {
                    Add($"{location} uses sidecar parser \"{selector.Parser}\", which is not supported; the parser must be \"{PairingPolicyCatalog.SidecarParsers[0]}\".");
                }

                // The pointer is tested whatever its value, including null or empty;
                // IsValidJsonPointer decides which forms pass.
                if (!PairingPolicyCatalog.IsValidJsonPointer(selector.JsonPointer))
                {
                    Add($"{location} has JSON pointer \"{selector.JsonPointer}\"; a pointer must be empty (whole document) or start with \"/\" and use only \"~0\"/\"~1\" escapes.");
                }

                break;
        }

        // Runs for every known selector kind after the kind-specific checks, for rule selectors
        // and condition selectors alike.
        ValidateExtract(selector.Extract, location, ruleIndex, ruleId, issues);
    }

    // -- Extract (capture block) ---------------------------------------------

    private static void ValidateExtract(
        ExternalDataPairingV2ExtractSettings? extract,
        string location,
        int ruleIndex,
        string? ruleId,
        List<PairingPolicyIssue> issues)
    {
        void Add(string message) => issues.Add(new PairingPolicyIssue(message, ruleIndex, ruleId));

        // A capture block is optional; with none there is nothing to check.
        if (extract is null)
        {
            return;
        }

        var pattern = extract.Pattern;
        // Here a whitespace-only pattern counts as missing, which is stricter than
        // DescribeRegexProblem alone.
        if (string.IsNullOrWhiteSpace(pattern))
        {
            Add($"{location} has a capture block without a pattern; every capture block needs a regular expression.");
            return;
        }

        // An unusable pattern ends the block, so group names are never searched for in text that
        // is not a valid regex.
        if (!IsUsableRegex(pattern))
        {
            Add($"{location} has capture pattern \"{pattern}\"; it must be a valid regular expression of at most {PairingPolicyValidator.MaxRegexPatternLength} characters.");
            return;
        }

        // Null groups are treated as none; the count limit is reported but does not stop the
        // per-group checks.
        var groups = extract.Groups ?? new List<ExternalDataPairingV2CaptureGroupSettings>();
        if (groups.Count > PairingPolicyCatalog.MaxCaptureGroups)
        {
            Add($"{location} declares {groups.Count} capture groups; the server accepts at most {PairingPolicyCatalog.MaxCaptureGroups}.");
        }

        // Collects only names that passed the name check; extract.Value is later looked up here.
        var declaredNames = new HashSet<string>(StringComparer.Ordinal);
        foreach (var group in groups)
        {
            // A null or malformed name is one issue and skips the remaining checks for that group;
            // group?.Name keeps the message from throwing on a null group.
            if (group is null || string.IsNullOrWhiteSpace(group.Name) || !PairingPolicyCatalog.IsValidCaptureName(group.Name))
            {
                Add($"{location} has capture group \"{group?.Name}\"; a name must start with a letter and contain only ASCII letters, digits, or underscores.");
                continue;
            }

            // HashSet.Add returns false on a repeat, so each later copy is reported; it still gets
            // the type and pattern checks.
            if (!declaredNames.Add(group.Name))
            {
                Add($"{location} declares capture group \"{group.Name}\" more than once; group names must be unique.");
            }

            if (!PairingPolicyCatalog.IsKnownCaptureValueType(group.Type))
            {
                Add($"{location} gives capture group \"{group.Name}\" the type \"{group.Type}\"; supported types: {string.Join(", ", PairingPolicyCatalog.CaptureValueTypes)}.");
            }

            // The pattern must declare the group textually: name id is found in "(?<id>\d+)" but
            // not in "(?<ids>\d+)", because the closing > or quote is part of the search.
            if (!PatternDeclaresGroup(pattern, group.Name))
            {
                Add($"{location} declares capture group \"{group.Name}\", but the pattern does not contain (?<{group.Name}>...).");
            }
        }

        // An empty Value is allowed; otherwise it must name a group that passed the name check, so
        // pointing at a malformed or undeclared group is reported.
        if (!string.IsNullOrEmpty(extract.Value) && !declaredNames.Contains(extract.Value))
        {
            Add($"{location} reads value \"{extract.Value}\" from its capture block, but no declared group has that name.");
        }
    }

    /// <summary>
    /// Recognizes both .NET named-group forms, angle brackets and single quotes, by ordinal
    /// substring search without parsing the regex.
    /// </summary>
    private static bool PatternDeclaresGroup(string pattern, string name) =>
        pattern.Contains("(?<" + name + ">", StringComparison.Ordinal)
        || pattern.Contains("(?'" + name + "'", StringComparison.Ordinal);

    // -- Targets --------------------------------------------------------------

    private static void ValidateTarget(
        ExternalDataPairingV2TargetSettings? target,
        string location,
        int ruleIndex,
        string? ruleId,
        IReadOnlyList<ExternalDataPairingV2TargetSettings> allowlist,
        List<PairingPolicyIssue> issues)
    {
        void Add(string message) => issues.Add(new PairingPolicyIssue(message, ruleIndex, ruleId));

        // Checks stop at the first failure, in the order presence, blank kind, known kind,
        // type-code rules, allowlist membership, so each target yields at most one issue.
        if (target is null)
        {
            Add($"{location} has no target; every rule needs one of: {string.Join(", ", PairingPolicyCatalog.TargetKinds)}.");
            return;
        }

        var kind = target.Kind;
        if (string.IsNullOrWhiteSpace(kind))
        {
            Add($"{location} has no target kind; supported targets: {string.Join(", ", PairingPolicyCatalog.TargetKinds)}.");
            return;
        }

        if (!PairingPolicyCatalog.IsKnownTargetKind(kind))
        {
            Add($"{location} targets \"{kind}\", which is not supported. Supported targets: {string.Join(", ", PairingPolicyCatalog.TargetKinds)}.");
            return;
        }

        if (PairingPolicyCatalog.TargetRequiresTypeCode(kind) && string.IsNullOrWhiteSpace(target.TypeCode))
        {
            Add($"{location} targets {PairingPolicyCatalog.TargetKindClientIdentifier} but has no type code; the type code must match exactly one active client identifier type.");
            return;
        }

        if (!PairingPolicyCatalog.TargetRequiresTypeCode(kind) && !string.IsNullOrWhiteSpace(target.TypeCode))
        {
            Add($"{location} targets {kind} and must not carry a type code; only {PairingPolicyCatalog.TargetKindClientIdentifier} takes one.");
            return;
        }

        // Membership uses the same SameTarget rule as the allowlist duplicate test, so kind and
        // type code must both match an entry exactly, including case.
        if (!allowlist.Any(entry => PairingPolicyValidator.SameTarget(entry, target)))
        {
            Add($"{location} targets {PairingPolicyValidator.DescribeTarget(target)}, but the target allowlist does not include it. Add it to the allowlist or change the rule's target.");
        }
    }

    // -- Small helpers --------------------------------------------------------

    private static void ValidateClosedField(
        string? value,
        IReadOnlyList<string> allowed,
        string fieldDescription,
        string listLabel,
        string location,
        Action<string> add)
    {
        // A blank value lists the whole allowed set so the operator can pick one.
        if (string.IsNullOrWhiteSpace(value))
        {
            add($"{location} uses a {fieldDescription} selector but has no field; pick one of: {string.Join(", ", allowed)}.");
            return;
        }

        // Ordinal match: a value differing from an allowed one only in case is reported as
        // unsupported.
        if (!allowed.Contains(value, StringComparer.Ordinal))
        {
            add($"{location} uses {fieldDescription} \"{value}\", which is not supported. {listLabel}: {string.Join(", ", allowed)}.");
        }
    }

    private static void ValidateTiffRange(
        int? value,
        int minimum,
        int maximum,
        string memberDescription,
        string location,
        Action<string> add)
    {
        // Null and out-of-range get separate messages; bounds are inclusive, so a value equal to
        // minimum or maximum passes.
        if (value is null)
        {
            add($"{location} uses a {PairingPolicyCatalog.TiffTagKind} selector but has no {memberDescription}; the {memberDescription} must be a whole number from {minimum} to {maximum}.");
        }
        else if (value < minimum || value > maximum)
        {
            add($"{location} has {memberDescription} {value}; the {memberDescription} must be from {minimum} to {maximum}.");
        }
    }

    /// <summary>
    /// Null on either side never matches, so the allowlist lookup and the duplicate test treat a
    /// null as distinct from everything.
    /// </summary>
    private static bool SameTarget(ExternalDataPairingV2TargetSettings? left, ExternalDataPairingV2TargetSettings? right)
    {
        if (left is null || right is null)
        {
            return false;
        }

        // Type codes are compared as given, so a null type code and an empty one are not the same
        // target.
        return string.Equals(left.Kind, right.Kind, StringComparison.Ordinal)
            && string.Equals(left.TypeCode, right.TypeCode, StringComparison.Ordinal);
    }

    /// <summary>
    /// Shows the type code only when the kind takes one and it is present; any other target is
    /// shown as its kind in quotes.
    /// </summary>
    private static string DescribeTarget(ExternalDataPairingV2TargetSettings target) =>
        PairingPolicyCatalog.TargetRequiresTypeCode(target.Kind) && !string.IsNullOrWhiteSpace(target.TypeCode)
            ? $"{PairingPolicyCatalog.TargetKindClientIdentifier} (type code \"{target.TypeCode}\")"
            : $"\"{target.Kind}\"";

    private static string JoinKinds() => string.Join(", ", PairingPolicyCatalog.SelectorKinds);

    /// <summary>
    /// Pulls the server's detail out of an <c>INVALID_PAIRING_RULES</c> message.
    /// A JSON object that starts at or before the code is read first; when it yields
    /// no text, the rest of the message after the code is used instead.
    /// </summary>
    private static string? ExtractServerDetail(string message, int codeIndex)
    {
        // Counting codeIndex + 1 chars from 0 finds the first '{' at or before the code; for
        // Error: {"code":"INVALID_PAIRING_RULES","message":"bad rule"} that brace is at position 7
        // and the JSON path yields "bad rule".
        var jsonStart = message.IndexOf('{', 0, codeIndex + 1);
        if (jsonStart >= 0 && TryReadJsonDetail(message[jsonStart..], out var detail))
        {
            return detail;
        }

        // Fallback: the text after the code, with separators and JSON punctuation trimmed from
        // both ends only; for "400 INVALID_PAIRING_RULES: priority must be positive" it returns
        // "priority must be positive".
        var afterCode = message[(codeIndex + PairingPolicyCatalog.InvalidPairingRulesErrorCode.Length)..]
            .Trim(' ', '\t', '\r', '\n', ':', '"', '\'', ',', '}', ']', '[', '{');
        // Nothing after the code gives null, which leads the caller to its generic sentence.
        return afterCode.Length == 0 ? null : afterCode;
    }

    private static void CollectStrings(JToken token, List<string> values)
    {
        // Only string values are kept; numbers, booleans and nulls are ignored, and property names
        // are never JValues, so they never appear.
        if (token is JValue { Type: JTokenType.String } value)
        {
            var text = value.Value<string>();
            if (text is not null)
            {
                values.Add(text);
            }
        }

        // Recurses into every child in document order, so
        // {"error":{"code":"INVALID_PAIRING_RULES","details":["a","b"]}} collects the code, then
        // a, then b.
        foreach (var child in token.Children())
        {
            CollectStrings(child, values);
        }
    }

    private static bool TryReadJsonDetail(string json, out string? detail)
    {
        detail = null;
        try
        {
            // Parses from the first brace to the end of the message; text there that is not valid
            // JSON throws JsonException and sends the caller to the plain-text path.
            var token = JToken.Parse(json);
            var strings = new List<string>();
            CollectStrings(token, strings);

            // Drops blank strings and the error code itself in any case, so the example above
            // becomes "a b".
            var meaningful = strings
                .Where(value => !string.IsNullOrWhiteSpace(value))
                .Where(value => !string.Equals(value, PairingPolicyCatalog.InvalidPairingRulesErrorCode, StringComparison.OrdinalIgnoreCase))
                .ToList();
            // JSON with nothing left returns false so the caller tries the text after the code
            // instead.
            if (meaningful.Count == 0)
            {
                return false;
            }

            detail = string.Join(" ", meaningful);
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }
}
