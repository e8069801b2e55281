/*
 * Editable form state for pairing rules, row summaries for each rule card, and the step that turns
 * the drafts into pairing settings. A PairingRuleDraft is filled from stored settings with
 * FromSettings, edited through its notifying properties, and copied with Clone. Each
 * PairingRuleEditorRow wraps one draft and builds plain-language text from it. The row does not
 * watch the draft, so after an edit the caller must invoke RefreshDisplay.
 * PairingPolicyDraftComposer.Compose turns the draft list into an ExternalDataPairingSettings. Its
 * issue list holds the text-parsing problems first, followed by the validator's findings on the
 * finished block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using ReactiveUI;
using QuataVik.Services;
using QuataVik.Services.Abstractions;

namespace QuataVik.ViewModels;

/// <summary>
/// One editable pairing rule. The plain properties are the form's data.
/// </summary>
public sealed class PairingRuleDraft : ReactiveObject
{
    private string _ruleId = string.Empty;
    private string _kind = string.Empty;
    private string _priorityText = "10";
    private PairingSelectorDraft _selector = new();
    private string _targetKind = "PersonalId";
    private string _typeCode = string.Empty;

    /// <summary>
    /// The condition collection is created once and has no setter, so bindings to When stay
    /// attached for the draft's whole life.
    /// </summary>
    public PairingRuleDraft()
    {
        When = new ObservableCollection<PairingConditionDraft>();
    }

    public string RuleId { get => _ruleId; set => this.RaiseAndSetIfChanged(ref _ruleId, value ?? string.Empty); }

    /// <summary>"" for a normal rule, "filter" for a skip filter.</summary>
    public string Kind
    {
        get => _kind;
        // The equality check comes before RaiseAndSetIfChanged so that the dependent IsFilter and
        // RuleShapeLabel notifications are raised only on a real change. A null value is stored as
        // an empty string, which makes the rule a normal one.
        set
        {
            string normalized = value ?? string.Empty;
            if (string.Equals(_kind, normalized, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _kind, normalized);
            this.RaisePropertyChanged(nameof(IsFilter));
            this.RaisePropertyChanged(nameof(RuleShapeLabel));
        }
    }

    public bool IsFilter => string.Equals(Kind, "filter", StringComparison.Ordinal);

    public string RuleShapeLabel => IsFilter ? "Skip filter" : "Pairing rule";

    public string PriorityText { get => _priorityText; set => this.RaiseAndSetIfChanged(ref _priorityText, value ?? string.Empty); }

    /// <summary>
    /// A null assignment is replaced by a fresh empty selector, so code that reads Selector never
    /// has to check for null.
    /// </summary>
    public PairingSelectorDraft Selector { get => _selector; set => this.RaiseAndSetIfChanged(ref _selector, value ?? new PairingSelectorDraft()); }

    public ObservableCollection<PairingConditionDraft> When { get; }

    public string TargetKind
    {
        get => _targetKind;
        // Same pattern as Kind: RequiresTypeCode is recomputed from the catalog, so it is
        // re-announced only when the target kind actually changes.
        set
        {
            string normalized = value ?? string.Empty;
            if (string.Equals(_targetKind, normalized, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _targetKind, normalized);
            this.RaisePropertyChanged(nameof(RequiresTypeCode));
        }
    }

    public string TypeCode { get => _typeCode; set => this.RaiseAndSetIfChanged(ref _typeCode, value ?? string.Empty); }

    public bool RequiresTypeCode => PairingPolicyCatalog.TargetRequiresTypeCode(TargetKind);

    public IReadOnlyList<string> TargetKindChoices => PairingPolicyCatalog.TargetKinds;

    /// <summary>
    /// A missing priority becomes empty text here, not the "10" that a new blank draft gets. A
    /// condition with no operator is shown as "equals".
    /// </summary>
    internal static PairingRuleDraft FromSettings(ExternalDataPairingRuleSettings rule)
    {
        var draft = new PairingRuleDraft
        {
            RuleId = rule.RuleId ?? string.Empty,
            Kind = rule.Kind ?? string.Empty,
            PriorityText = rule.Priority?.ToString(CultureInfo.InvariantCulture) ?? string.Empty,
            TargetKind = rule.Target?.Kind ?? string.Empty,
            TypeCode = rule.Target?.TypeCode ?? string.Empty,
            Selector = PairingSelectorDraft.FromSettings(rule.Selector),
        };
        foreach (var condition in rule.When ?? Array.Empty<ExternalDataPairingV2ConditionSettings>())
        {
            draft.When.Add(new PairingConditionDraft
            {
                Selector = PairingSelectorDraft.FromSettings(condition.Selector),
                EqualsValue = condition.EqualsValue ?? string.Empty,
                Operator = condition.Operator ?? "equals",
            });
        }

        return draft;
    }

    /// <summary>
    /// The clone gets its own condition collection and cloned selectors, so edits to the copy are
    /// not seen through the original's When list.
    /// </summary>
    internal PairingRuleDraft Clone()
    {
        var clone = new PairingRuleDraft
        {
            RuleId = RuleId,
            Kind = Kind,
            PriorityText = PriorityText,
            Selector = Selector.Clone(),
            TargetKind = TargetKind,
            TypeCode = TypeCode,
        };
        foreach (var condition in When)
        {
            clone.When.Add(condition.Clone());
        }

        return clone;
    }

    /// <summary>Search haystack covering the rule's selector, target and condition values.</summary>
    internal string Fingerprint()
    {
        // Each value ends with the U+001F unit separator so neighbouring fields cannot merge into
        // a false match. For example, "ab" followed by "c" gives a different haystack than "a"
        // followed by "bc". RuleId, Kind and priority are left out of the search text.
        var builder = new StringBuilder();
        AppendSelector(builder, Selector);
        builder.Append(TargetKind).Append('\u001F').Append(TypeCode).Append('\u001F');
        foreach (var condition in When)
        {
            AppendSelector(builder, condition.Selector);
            builder.Append(condition.Operator).Append('\u001F').Append(condition.EqualsValue).Append('\u001F');
        }

        return builder.ToString();
    }

    private static void AppendSelector(StringBuilder builder, PairingSelectorDraft selector)
    {
        builder
            .Append(selector.Kind).Append('\u001F')
            .Append(selector.Keyword).Append('\u001F')
            .Append(selector.Field).Append('\u001F')
            .Append(selector.TagText).Append('\u001F')
            .Append(selector.IfdIndexText).Append('\u001F')
            .Append(selector.TypeText).Append('\u001F')
            .Append(selector.Format).Append('\u001F')
            .Append(selector.Extension).Append('\u001F')
            .Append(selector.Parser).Append('\u001F')
            .Append(selector.JsonPointer).Append('\u001F');
    }
}

/// <summary>One rule card: a plain-language summary plus the editable draft.</summary>
public sealed class PairingRuleEditorRow : ReactiveObject
{
    private bool _isDetected;
    private string _tierLabel = string.Empty;
    private string _tierWarning = string.Empty;
    private string _issueText = string.Empty;
    private string _sampleValuesText = string.Empty;

    internal PairingRuleEditorRow(PairingRuleDraft draft)
    {
        Draft = draft;
    }

    public PairingRuleDraft Draft { get; }

    /// <summary>
    /// Blank ids and priorities get a bracketed placeholder for display only; the draft keeps the
    /// blank text.
    /// </summary>
    public string RuleId => string.IsNullOrWhiteSpace(Draft.RuleId) ? "(no rule id)" : Draft.RuleId.Trim();

    public string PriorityText => string.IsNullOrWhiteSpace(Draft.PriorityText)
        ? "(no priority)"
        : Draft.PriorityText.Trim();

    public string SelectorSummary => Draft.Selector.Describe();

    /// <summary>
    /// Filter rules have no target, so their skip sentence is shown instead. For a kind that needs
    /// a type code, TargetKind "X" with TypeCode " 12 " shows as "X (12)", and a blank code shows
    /// as "X (no type code)".
    /// </summary>
    public string TargetSummary
    {
        get
        {
            if (Draft.IsFilter)
            {
                return SkipSentence;
            }

            return Draft.RequiresTypeCode
                ? $"{Draft.TargetKind} ({(string.IsNullOrWhiteSpace(Draft.TypeCode) ? "no type code" : Draft.TypeCode.Trim())})"
                : Draft.TargetKind;
        }
    }

    public string SkipSentence
    {
        get
        {
            if (!Draft.IsFilter)
            {
                return string.Empty;
            }

            if (Draft.When.Count == 0)
            {
                return "Skip files (no condition yet)";
            }

            // Conditions are joined with " and ", so two conditions read "Skip files when A and
            // B".
            IEnumerable<string> parts = Draft.When
                .Select(DescribeCondition)
                .Where(part => part.Length > 0);
            return $"Skip files when {string.Join(" and ", parts)}";
        }
    }

    private static string DescribeCondition(PairingConditionDraft condition)
    {
        string operatorLabel = PairingPolicyCatalog.ConditionValueLabel(condition.Operator);
        string valueType = condition.Selector.ValueType;
        // A type note is added only for non-string selectors. For example, a value type of "int"
        // appends " (int)" after the quoted value.
        string typeNote = string.Equals(valueType, "string", StringComparison.Ordinal)
            ? string.Empty
            : $" ({valueType})";
        return $"{condition.Selector.Describe()} is {operatorLabel} \"{condition.EqualsValue}\"{typeNote}";
    }

    public string WhenSummary => Draft.When.Count switch
    {
        0 => "no when gate",
        1 => "1 when condition",
        _ => $"{Draft.When.Count} when conditions",
    };

    public bool HasNoWhenGate => Draft.When.Count == 0;

    public string TierLabel { get => _tierLabel; internal set => this.RaiseAndSetIfChanged(ref _tierLabel, value); }

    public string TierWarning
    {
        get => _tierWarning;
        // Same guarded pattern as Draft.Kind, so HasTierWarning is re-announced only when the
        // warning text really changes; IssueText below follows it.
        internal set
        {
            if (string.Equals(_tierWarning, value, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _tierWarning, value);
            this.RaisePropertyChanged(nameof(HasTierWarning));
        }
    }

    public bool HasTierWarning => TierWarning.Length > 0;

    public string IssueText
    {
        get => _issueText;
        internal set
        {
            if (string.Equals(_issueText, value, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _issueText, value);
            this.RaisePropertyChanged(nameof(HasIssue));
        }
    }

    public bool HasIssue => IssueText.Length > 0;

    public bool IsDetected
    {
        get => _isDetected;
        // The private setter means detection changes only through MarkDetected and MarkConfirmed.
        // DetectedLabel and NeedsConfirmation both read the same field and are re-announced
        // together.
        private set
        {
            if (_isDetected == value)
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _isDetected, value);
            this.RaisePropertyChanged(nameof(DetectedLabel));
            this.RaisePropertyChanged(nameof(NeedsConfirmation));
        }
    }

    public bool NeedsConfirmation => _isDetected;

    public string DetectedLabel => _isDetected ? "detected - needs confirmation" : string.Empty;

    public string SampleValuesText
    {
        get => _sampleValuesText;
        private set
        {
            if (string.Equals(_sampleValuesText, value, StringComparison.Ordinal))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _sampleValuesText, value);
            this.RaisePropertyChanged(nameof(HasSampleValues));
        }
    }

    public bool HasSampleValues => _sampleValuesText.Length > 0;

    public string DetailLine => $"{PriorityText} - {SelectorSummary} - {WhenSummary}";

    internal void SetSampleValues(IReadOnlyList<string>? values)
    {
        // For example, ["A1", "B2"] becomes "e.g. A1, B2". A null or empty list clears the text,
        // which turns HasSampleValues off.
        SampleValuesText = values is { Count: > 0 }
            ? $"e.g. {string.Join(", ", values)}"
            : string.Empty;
    }

    internal void MarkDetected()
    {
        IsDetected = true;
    }

    internal void MarkConfirmed()
    {
        IsDetected = false;
    }

    /// <summary>Re-reads the header summaries after the shared draft changes.</summary>
    internal void RefreshDisplay()
    {
        // The row's summaries are computed from the shared draft, and the row does not subscribe
        // to the draft's changes. The caller must invoke this after every edit, or the card keeps
        // showing stale text.
        this.RaisePropertyChanged(nameof(RuleId));
        this.RaisePropertyChanged(nameof(PriorityText));
        this.RaisePropertyChanged(nameof(SelectorSummary));
        this.RaisePropertyChanged(nameof(TargetSummary));
        this.RaisePropertyChanged(nameof(WhenSummary));
        this.RaisePropertyChanged(nameof(HasNoWhenGate));
    }
}

internal static class PairingPolicyDraftComposer
{
    /// <summary>Priority used in place of a priority text that is not a whole number.</summary>
    private static readonly int ParsePriorityPlaceholder = 1;

    /// <summary>
    /// Builds the pairing block from the form drafts plus the target
    /// allowlist, and validates the result.
    /// </summary>
    internal static (ExternalDataPairingSettings Pairing, IReadOnlyList<PairingPolicyIssue> Issues) Compose(
        IReadOnlyList<PairingRuleDraft> rules,
        IReadOnlyList<ExternalDataPairingV2TargetSettings> allowlist)
    {
        // The issues list is passed into every ComposeRule call, so parse problems from all rules
        // are collected before validation. Rule order and list positions are kept, and each index
        // is used in the issue messages.
        var issues = new List<PairingPolicyIssue>();
        var ruleSettings = new List<ExternalDataPairingRuleSettings>(rules.Count);
        for (int index = 0; index < rules.Count; index++)
        {
            ruleSettings.Add(ComposeRule(rules[index], index, issues));
        }

        // Normalization and resolution modes are fixed here; the form does not edit them. The
        // version is the one the rules need (a capture 3, a skip filter 4), as the validator asks.
        var pairing = new ExternalDataPairingSettings
        {
            Version = PairingPolicyCatalog.ResolvePolicyVersion(ruleSettings),
            TargetAllowlist = allowlist,
            Normalization = new ExternalDataPairingV2NormalizationSettings { Mode = "trimOnlyExact" },
            Resolution = new ExternalDataPairingV2ResolutionSettings { Mode = "priorityTiers" },
            Rules = ruleSettings,
        };
        // Validator findings are appended after the parse issues, and the pairing block is
        // returned even when issues exist.
        issues.AddRange(PairingPolicyValidator.Validate(pairing));
        return (pairing, issues);
    }

    internal static int? TryParsePriority(string? text)
    {
        // Surrounding whitespace is trimmed and the invariant culture is used. " 7 " gives 7,
        // while "7.5" or "" give null.
        return int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
            ? value
            : null;
    }

    private static ExternalDataPairingRuleSettings ComposeRule(
        PairingRuleDraft draft,
        int index,
        List<PairingPolicyIssue> issues)
    {
        // When there is no id, messages use the 1-based position; the draft at index 2 becomes
        // "The rule at position 3".
        string? ruleId = string.IsNullOrWhiteSpace(draft.RuleId) ? null : draft.RuleId;
        string location = ruleId is null ? $"The rule at position {index + 1}" : $"Rule \"{ruleId}\"";
        var conditions = new List<ExternalDataPairingV2ConditionSettings>(draft.When.Count);
        for (int conditionIndex = 0; conditionIndex < draft.When.Count; conditionIndex++)
        {
            PairingConditionDraft condition = draft.When[conditionIndex];
            // Blank condition values become null, and a blank operator falls back to "equals".
            conditions.Add(new ExternalDataPairingV2ConditionSettings
            {
                Selector = ComposeSelector(condition.Selector, $"{location} (when condition {conditionIndex + 1})", index, ruleId, issues),
                EqualsValue = string.IsNullOrWhiteSpace(condition.EqualsValue) ? null : condition.EqualsValue,
                Operator = string.IsNullOrWhiteSpace(condition.Operator) ? "equals" : condition.Operator,
            });
        }

        // Skip filters get no priority, selector or target, but their when conditions are still
        // composed. A normal rule's blank type code is stored as null.
        return new ExternalDataPairingRuleSettings
        {
            RuleId = ruleId,
            Kind = draft.IsFilter ? "filter" : null,
            Priority = draft.IsFilter ? null : ComposePriority(draft.PriorityText, location, index, ruleId, issues),
            Selector = draft.IsFilter ? null : ComposeSelector(draft.Selector, location, index, ruleId, issues),
            When = conditions,
            Target = draft.IsFilter
                ? null
                : new ExternalDataPairingV2TargetSettings
                {
                    Kind = draft.TargetKind,
                    TypeCode = string.IsNullOrWhiteSpace(draft.TypeCode) ? null : draft.TypeCode,
                },
        };
    }

    private static int? ComposePriority(
        string priorityText,
        string location,
        int index,
        string? ruleId,
        List<PairingPolicyIssue> issues)
    {
        // A blank priority is left unset without raising an issue.
        if (string.IsNullOrWhiteSpace(priorityText))
        {
            return null;
        }

        if (TryParsePriority(priorityText) is int priority)
        {
            return priority;
        }

        // Unparsable text such as "abc" adds an issue and returns the placeholder, so composition
        // can go on and the user sees every problem in one pass.
        issues.Add(new PairingPolicyIssue(
            $"{location} has priority \"{priorityText}\"; priorities must be positive whole numbers (lower runs first).",
            index,
            ruleId));
        return ParsePriorityPlaceholder;
    }

    private static ExternalDataPairingV2SelectorSettings? ComposeSelector(
        PairingSelectorDraft? selector,
        string location,
        int index,
        string? ruleId,
        List<PairingPolicyIssue> issues)
    {
        // A selector copies only the members that belong to its kind. An unknown kind keeps
        // nothing but Kind itself.
        if (selector is null)
        {
            return null;
        }

        var settings = selector.Kind switch
        {
            "dicomTag" => new ExternalDataPairingV2SelectorSettings
            {
                Kind = selector.Kind,
                Keyword = OrNull(selector.Keyword),
            },
            "vixWinField" or
            "filesystemField" or
            "identifierCandidate" => new ExternalDataPairingV2SelectorSettings
            {
                Kind = selector.Kind,
                Field = OrNull(selector.Field),
            },
            "tiffTag" => new ExternalDataPairingV2SelectorSettings
            {
                Kind = selector.Kind,
                Tag = ComposeTiffMember(selector.TagText, "tag", PairingPolicyCatalog.MinTiffTag, PairingPolicyCatalog.MaxTiffTag, location, index, ruleId, issues),
                IfdIndex = ComposeTiffMember(selector.IfdIndexText, "IFD index", PairingPolicyCatalog.MinTiffIfdIndex, PairingPolicyCatalog.MaxTiffIfdIndex, location, index, ruleId, issues),
                Type = ComposeTiffMember(selector.TypeText, "type", PairingPolicyCatalog.MinTiffType, PairingPolicyCatalog.MaxTiffType, location, index, ruleId, issues),
            },
            "signature" => new ExternalDataPairingV2SelectorSettings
            {
                Kind = selector.Kind,
                Format = OrNull(selector.Format),
            },
            "sidecar" => new ExternalDataPairingV2SelectorSettings
            {
                Kind = selector.Kind,
                Extension = OrNull(selector.Extension),
                Parser = OrNull(selector.Parser),
                JsonPointer = selector.JsonPointer ?? string.Empty,
            },
            _ => new ExternalDataPairingV2SelectorSettings { Kind = selector.Kind },
        };

        // The extract block is attached to every kind, including unknown ones.
        return settings with { Extract = ComposeExtract(selector) };
    }

    private static ExternalDataPairingV2ExtractSettings? ComposeExtract(PairingSelectorDraft selector)
    {
        // Without a pattern, no extract is produced, even when groups or a value are filled in.
        if (string.IsNullOrWhiteSpace(selector.CapturePattern))
        {
            return null;
        }

        // Groups with blank names are dropped and the rest are trimmed. An empty result is stored
        // as null, not as an empty list.
        var groups = selector.CaptureGroups
            .Where(group => !string.IsNullOrWhiteSpace(group.Name))
            .Select(group => new ExternalDataPairingV2CaptureGroupSettings { Name = group.Name.Trim(), Type = group.Type })
            .ToList();
        string? value = selector.CaptureValue;
        return new ExternalDataPairingV2ExtractSettings
        {
            Pattern = selector.CapturePattern,
            Groups = groups.Count == 0 ? null : groups,
            Value = string.IsNullOrEmpty(value) || value == "(whole match)" ? null : value,
        };
    }

    private static int? ComposeTiffMember(
        string? text,
        string memberDescription,
        int minimum,
        int maximum,
        string location,
        int index,
        string? ruleId,
        List<PairingPolicyIssue> issues)
    {
        // A blank member is stored as null. Text that does not parse, such as "0x10", adds an
        // issue naming the allowed range and returns the minimum so composition can continue. A
        // value that parses is returned as it stands.
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        if (!int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
        {
            issues.Add(new PairingPolicyIssue(
                $"{location} has {memberDescription} \"{text}\"; the {memberDescription} must be a whole number from {minimum} to {maximum}.",
                index,
                ruleId));
            return minimum;
        }

        return value;
    }

    private static string? OrNull(string? value)
    {
        // Only blank input becomes null; text that is not blank is passed through untrimmed.
        return string.IsNullOrWhiteSpace(value) ? null : value;
    }
}
