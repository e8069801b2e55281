/*
 * Holds the editable working copy of one selector: which kind of source it reads, the
 * kind-specific location fields, and an optional capture pattern whose declared, typed groups
 * choose the value a condition compares. Changing the kind re-raises every kind flag and pulls the
 * field, format and parser back to catalog choices; changing the pattern, chosen capture or group
 * list goes through NotifyCaptureChanged, which re-raises the capture choices, type, summary and
 * preview. FromSettings builds a draft from saved selector settings, Clone copies one draft into
 * another, and Describe renders a short label. Both FromSettings and Clone add groups directly to
 * the collection and then call NotifyCaptureChanged once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ReactiveUI;
using QuataVik.Services;
using QuataVik.Services.Abstractions;

namespace QuataVik.ViewModels
{
    /// <summary>
    /// A designer-layer working copy of one selector. Every property raises
    /// <c>PropertyChanged</c> so the condition or source editor re-renders
    /// the saved card as the designer changes.
    /// </summary>
    public sealed class PairingSelectorDraft : ReactiveObject
    {
        /// <summary>
        /// The choice shown for reading the whole match; FromSettings stores it when the saved
        /// value is empty, and CaptureValueType, CaptureSummary and the preview all treat it the
        /// same as an empty CaptureValue.
        /// </summary>
        internal const string WholeMatchChoice = "(whole match)";

        private string _kind = "identifierCandidate";

        private string _keyword = string.Empty;

        /// <summary>
        /// Defaults to the first identifier-candidate field, matching the default kind.
        /// </summary>
        private string _field = PairingPolicyCatalog.IdentifierCandidateFields[0];

        private string _tagText = string.Empty;

        private string _ifdIndexText = string.Empty;

        private string _typeText = string.Empty;

        private string _format = PairingPolicyCatalog.SignatureFormats[0];

        private string _extension = string.Empty;

        private string _parser = PairingPolicyCatalog.SidecarParsers[0];

        private string _jsonPointer = string.Empty;

        // The regular expression run after this selector resolves. It extracts
        // structured values from the text the selector produced, so they become
        // available to conditions.
        private string _capturePattern = string.Empty;

        // The captured value a condition actually compares. Empty means the whole
        // match; a choice is a declared capture group's name. Kept as a name
        // rather than an index so the choice still means something once the
        // pattern's groups are reordered.
        private string _captureValue = string.Empty;

        // Sample text the designer's preview runs the pattern over. Designer
        // state only: it is never copied into the saved selector.
        private string _captureSample = "2023-15";

        // One typed name for every capture this selector makes.
        public ObservableCollection<PairingCaptureGroupDraft> CaptureGroups { get; } =
            new ObservableCollection<PairingCaptureGroupDraft>();

        public PairingSelectorDraft()
        {
            // Each new group gets this draft's remove command, so removing it later acts on this
            // draft's collection.
            AddCaptureGroupCommand = ReactiveCommand.Create(() =>
            {
                CaptureGroups.Add(new PairingCaptureGroupDraft
                {
                    RemoveCommand = RemoveCaptureGroupCommand,
                });
                NotifyCaptureChanged();
            });
            // Both commands change the collection directly, so they call NotifyCaptureChanged
            // themselves to refresh the choices and summary.
            RemoveCaptureGroupCommand = ReactiveCommand.Create<PairingCaptureGroupDraft>(group =>
            {
                CaptureGroups.Remove(group);
                NotifyCaptureChanged();
            });
        }

        public System.Windows.Input.ICommand AddCaptureGroupCommand { get; }

        public System.Windows.Input.ICommand RemoveCaptureGroupCommand { get; }

        public string CapturePattern
        {
            get => _capturePattern;
            set
            {
                var next = value ?? string.Empty;
                // An unchanged value returns before the capture properties are re-raised.
                if (string.Equals(_capturePattern, next, StringComparison.Ordinal))
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _capturePattern, next);
                NotifyCaptureChanged();
            }
        }

        public string CaptureValue
        {
            get => _captureValue;
            set
            {
                var next = value ?? string.Empty;
                if (string.Equals(_captureValue, next, StringComparison.Ordinal))
                {
                    return;
                }
                // Changing the chosen capture can change CaptureValueType, which the condition
                // editor listens for to re-filter its operators.
                this.RaiseAndSetIfChanged(ref _captureValue, next);
                NotifyCaptureChanged();
            }
        }

        /// <summary>A selector with no pattern captures nothing.</summary>
        public bool HasCapture => !string.IsNullOrWhiteSpace(CapturePattern);

        /// <summary>
        /// The captures a condition may read: the whole match, then each declared
        /// group's name in declaration order.
        /// </summary>
        public IReadOnlyList<string> CaptureValueChoices
        {
            get
            {
                // The whole-match entry is always first, so the list is never empty. Group names
                // are trimmed and blank names are left out; a duplicate name appears once for each
                // group that declares it.
                var names = new List<string> { WholeMatchChoice };
                foreach (var group in CaptureGroups.Select(group => group.Name?.Trim()).Where(name => !string.IsNullOrEmpty(name)))
                {
                    names.Add(group!);
                }
                return names;
            }
        }

        /// <summary>
        /// The type of the chosen capture, for the condition editor to default its
        /// operator choices to. The first matching declaration wins; the whole
        /// match and undeclared groups are strings.
        /// </summary>
        public string CaptureValueType
        {
            get
            {
                // Empty and the whole-match choice both read the full match, which is always text.
                if (!string.IsNullOrEmpty(CaptureValue) && CaptureValue != WholeMatchChoice)
                {
                    // Names are compared trimmed and case-sensitive; when no group has the chosen
                    // name, or the group's Type is null, the type is "string".
                    var named = CaptureGroups.FirstOrDefault(group => string.Equals(group.Name?.Trim(), CaptureValue, StringComparison.Ordinal));
                    return named?.Type ?? "string";
                }
                return "string";
            }
        }

        /// <summary>
        /// One line naming what the selector produces, so the capture is
        /// understandable from the card alone and expanding the editor is not
        /// required to learn what a saved selector means.
        /// </summary>
        public string CaptureSummary
        {
            get
            {
                if (!HasCapture)
                {
                    return string.Empty;
                }
                // Example: groups year:int and week:int with CaptureValue "week" give "reads week
                // - year:int, week:int". Names are shown untrimmed here, unlike in the choice
                // list.
                var declared = CaptureGroups.Count == 0
                    ? "no declared groups"
                    : string.Join(", ", CaptureGroups.Select(group => $"{group.Name}:{group.Type}"));
                var reads = string.IsNullOrEmpty(CaptureValue) || CaptureValue == WholeMatchChoice ? "whole match" : CaptureValue;
                return $"reads {reads} - {declared}";
            }
        }

        /// <summary>The designer's sample text. Designer-only; never serialized.</summary>
        public string CaptureSample
        {
            get => _captureSample;
            set
            {
                var next = value ?? string.Empty;
                if (string.Equals(_captureSample, next, StringComparison.Ordinal))
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _captureSample, next);
                // Only the preview depends on the sample, so no other capture property is
                // re-raised.
                this.RaisePropertyChanged(nameof(CapturePreviewText));
            }
        }

        /// <summary>What the capture reads on the sample, as one line of text.</summary>
        public string CapturePreviewText => BuildCapturePreview();

        private string BuildCapturePreview()
        {
            // An empty or blank pattern shows no preview at all instead of an error.
            if (!HasCapture)
            {
                return string.Empty;
            }

            System.Text.RegularExpressions.Regex expression;
            try
            {
                // The 250 ms match timeout bounds how long a pathological pattern can run over the
                // sample; a pattern that fails to parse raises ArgumentException and yields a
                // message instead of a preview.
                expression = new System.Text.RegularExpressions.Regex(
                    CapturePattern,
                    System.Text.RegularExpressions.RegexOptions.CultureInvariant,
                    TimeSpan.FromMilliseconds(250));
            }
            catch (ArgumentException)
            {
                return "The pattern is not a valid regular expression.";
            }

            System.Text.RegularExpressions.Match match;
            try
            {
                // Only the first match on the sample is previewed.
                match = expression.Match(CaptureSample);
            }
            catch (System.Text.RegularExpressions.RegexMatchTimeoutException)
            {
                return "The pattern took too long on the sample.";
            }

            if (!match.Success)
            {
                return "No match on the sample text.";
            }

            string value;
            if (!string.IsNullOrEmpty(CaptureValue) && CaptureValue != WholeMatchChoice)
            {
                // A name the pattern does not define, or a group that took no part in the match,
                // shows "(group did not match)" instead of failing.
                var group = match.Groups[CaptureValue];
                value = group is { Success: true } ? group.Value : "(group did not match)";
            }
            else
            {
                value = match.Value;
            }

            // Example: pattern (?<year>\d{4})-(?<week>\d{2}) on the default sample "2023-15",
            // reading week, with groups year:int and week:int, gives "reads '15' - year=2023
            // (int), week=15 (int)".
            var described = CaptureGroups.Count == 0
                ? "no typed groups"
                : string.Join(", ", CaptureGroups.Select(described =>
                {
                    var group = match.Groups[described.Name?.Trim() ?? string.Empty];
                    return $"{described.Name}={(group is { Success: true } ? group.Value : "(no match)")} ({described.Type})";
                }));
            return $"reads '{value}' - {described}";
        }

        /// <summary>
        /// The capture's value type when the catalog knows it, otherwise string.
        /// </summary>
        internal string ValueType =>
            PairingPolicyCatalog.IsKnownCaptureValueType(CaptureValueType) ? CaptureValueType : "string";

        /// <summary>
        /// Raises every property computed from the pattern, chosen capture and group list; callers
        /// that change any of these outside the property setters must call it themselves.
        /// </summary>
        internal void NotifyCaptureChanged()
        {
            this.RaisePropertyChanged(nameof(HasCapture));
            this.RaisePropertyChanged(nameof(CaptureValueChoices));
            this.RaisePropertyChanged(nameof(CaptureValueType));
            this.RaisePropertyChanged(nameof(CaptureSummary));
            this.RaisePropertyChanged(nameof(CapturePreviewText));
        }

        public string Kind
        {
            get => _kind;
            set
            {
                var next = value ?? string.Empty;
                if (string.Equals(_kind, next, StringComparison.Ordinal))
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _kind, next);
                // Normalizes before the flags are raised, so listeners that react to the flags
                // already see a valid Field, Format and Parser.
                NormalizeForKind();
                this.RaisePropertyChanged(nameof(IsDicomTagKind));
                this.RaisePropertyChanged(nameof(IsVixWinFieldKind));
                this.RaisePropertyChanged(nameof(IsTiffTagKind));
                this.RaisePropertyChanged(nameof(IsSignatureKind));
                this.RaisePropertyChanged(nameof(IsFilesystemFieldKind));
                this.RaisePropertyChanged(nameof(IsIdentifierCandidateKind));
                this.RaisePropertyChanged(nameof(IsSidecarKind));
                this.RaisePropertyChanged(nameof(UsesField));
                this.RaisePropertyChanged(nameof(FieldOptions));
                this.RaisePropertyChanged(nameof(FieldLabel));
            }
        }

        public string Keyword
        {
            get => _keyword;
            // Each of these setters turns null into empty, so none of the location fields is ever
            // null; unlike Kind, they do no further normalizing.
            set => this.RaiseAndSetIfChanged(ref _keyword, value ?? string.Empty);
        }

        public string Field
        {
            get => _field;
            set => this.RaiseAndSetIfChanged(ref _field, value ?? string.Empty);
        }

        public string TagText
        {
            get => _tagText;
            set => this.RaiseAndSetIfChanged(ref _tagText, value ?? string.Empty);
        }

        public string IfdIndexText
        {
            get => _ifdIndexText;
            set => this.RaiseAndSetIfChanged(ref _ifdIndexText, value ?? string.Empty);
        }

        public string TypeText
        {
            get => _typeText;
            set => this.RaiseAndSetIfChanged(ref _typeText, value ?? string.Empty);
        }

        public string Format
        {
            get => _format;
            set => this.RaiseAndSetIfChanged(ref _format, value ?? string.Empty);
        }

        public string Extension
        {
            get => _extension;
            set => this.RaiseAndSetIfChanged(ref _extension, value ?? string.Empty);
        }

        public string Parser
        {
            get => _parser;
            set => this.RaiseAndSetIfChanged(ref _parser, value ?? string.Empty);
        }

        public string JsonPointer
        {
            get => _jsonPointer;
            set => this.RaiseAndSetIfChanged(ref _jsonPointer, value ?? string.Empty);
        }

        public bool IsDicomTagKind => Kind == "dicomTag";

        public bool IsVixWinFieldKind => Kind == "vixWinField";

        public bool IsTiffTagKind => Kind == "tiffTag";

        public bool IsSignatureKind => Kind == "signature";

        public bool IsFilesystemFieldKind => Kind == "filesystemField";

        public bool IsIdentifierCandidateKind => Kind == "identifierCandidate";

        public bool IsSidecarKind => Kind == "sidecar";

        /// <summary>Closed-field selectors show a field picker; the rest show a free-text keyword.</summary>
        public bool UsesField => PairingPolicyCatalog.UsesClosedField(Kind);

        public IReadOnlyList<string> SelectorKindChoices => PairingPolicyCatalog.SelectorKinds;

        public IReadOnlyList<string> SignatureFormatChoices => PairingPolicyCatalog.SignatureFormats;

        public IReadOnlyList<string> SidecarParserChoices => PairingPolicyCatalog.SidecarParsers;

        public IReadOnlyList<string> FieldOptions
        {
            get
            {
                var options = PairingPolicyCatalog.ClosedFieldOptions(Kind);
                // A null or empty catalog answer becomes one shared empty list, so bindings never
                // receive null.
                return options is null || options.Count == 0 ? NoFieldOptions : options;
            }
        }

        private static readonly IReadOnlyList<string> NoFieldOptions = Array.Empty<string>();

        public string FieldLabel => Kind switch
        {
            "vixWinField" => "VixWin field",
            "filesystemField" => "Filesystem field",
            "identifierCandidate" => "Identifier candidate",
            _ => "Field",
        };

        internal static PairingSelectorDraft FromSettings(ExternalDataPairingV2SelectorSettings? selector)
        {
            var draft = new PairingSelectorDraft();
            if (selector is null)
            {
                return draft;
            }

            // Kind is set before Field because the Kind setter may replace Field with a catalog
            // default; assigning Field afterwards keeps the saved value as written.
            draft.Kind = selector.Kind;
            draft.Keyword = selector.Keyword ?? string.Empty;
            draft.Field = selector.Field ?? string.Empty;
            // Numeric settings become invariant-culture text, and a missing number becomes an
            // empty string.
            draft.TagText = FormatNumber(selector.Tag);
            draft.IfdIndexText = FormatNumber(selector.IfdIndex);
            draft.TypeText = FormatNumber(selector.Type);
            draft.Format = selector.Format ?? string.Empty;
            draft.Extension = selector.Extension ?? string.Empty;
            draft.Parser = selector.Parser ?? string.Empty;
            draft.JsonPointer = selector.JsonPointer ?? string.Empty;

            var extracted = selector.Extract;
            if (extracted is not null)
            {
                // The pattern and value are set before any group exists, so the notifications they
                // raise see an empty group list; the call after the loop re-raises them once the
                // groups are in.
                draft.CapturePattern = extracted.Pattern;
                // An empty saved value maps to the whole-match choice, so the picker shows a
                // selection instead of nothing.
                draft.CaptureValue = string.IsNullOrEmpty(extracted.Value) ? WholeMatchChoice : extracted.Value;
                // Missing group settings are treated as no groups.
                foreach (var declared in extracted.Groups ?? new List<ExternalDataPairingV2CaptureGroupSettings>())
                {
                    draft.CaptureGroups.Add(new PairingCaptureGroupDraft
                    {
                        Name = declared.Name,
                        Type = declared.Type,
                        RemoveCommand = draft.RemoveCaptureGroupCommand,
                    });
                }
                draft.NotifyCaptureChanged();
            }

            return draft;
        }

        internal PairingSelectorDraft Clone()
        {
            // Kind is first in the initializer so its normalization runs before Field, Format and
            // Parser are copied over it. CaptureSample is not copied, so the clone starts from the
            // default sample.
            var clone = new PairingSelectorDraft
            {
                Kind = Kind,
                Keyword = Keyword,
                Field = Field,
                TagText = TagText,
                IfdIndexText = IfdIndexText,
                TypeText = TypeText,
                Format = Format,
                Extension = Extension,
                Parser = Parser,
                JsonPointer = JsonPointer,
                CapturePattern = CapturePattern,
                CaptureValue = CaptureValue,
            };
            foreach (var group in CaptureGroups)
            {
                var copiedGroup = group.Clone();
                // Each copied group is rebound to the clone's remove command, so removing it acts
                // on the clone's collection and not on the original's.
                copiedGroup.RemoveCommand = clone.RemoveCaptureGroupCommand;
                clone.CaptureGroups.Add(copiedGroup);
            }
            clone.NotifyCaptureChanged();
            return clone;
        }

        internal string Describe()
        {
            var kind = string.IsNullOrWhiteSpace(Kind) ? "(no kind)" : Kind;
            // The first of Keyword, Field, Format and Extension that is not blank, trimmed, names
            // the selector; for example kind "dicomTag" with Keyword " PatientID " gives
            // "dicomTag:PatientID".
            var identity = FirstNonEmpty(Keyword, Field, Format, Extension);
            if (identity is null && Kind == "tiffTag")
            {
                // The tag number is used only for a tiffTag selector, and only when all four text
                // fields are blank.
                identity = string.IsNullOrWhiteSpace(TagText) ? null : $"tag {TagText.Trim()}";
            }
            return identity is null ? kind : $"{kind}:{identity}";
        }

        private static string FormatNumber(int? value)
        {
            return value?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
        }

        private static string? FirstNonEmpty(params string[] values)
        {
            foreach (var value in values)
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value.Trim();
                }
            }
            return null;
        }

        private void NormalizeForKind()
        {
            // Switching kind keeps any field still valid for the new kind and
            // otherwise falls back to its first choice, so the card never
            // serializes a label the target catalog does not recognize.
            if (PairingPolicyCatalog.UsesClosedField(Kind))
            {
                var options = PairingPolicyCatalog.ClosedFieldOptions(Kind);
                // Assumes the catalog returns a non-empty option list for every kind that
                // UsesClosedField accepts; the current Field is kept when it is one of the
                // options, compared case-sensitively.
                if (!options!.Contains(Field, StringComparer.Ordinal))
                {
                    Field = options[0];
                }
            }

            // Format is checked only for signature selectors; other kinds keep whatever Format
            // they had.
            if (Kind == "signature" &&
                !PairingPolicyCatalog.SignatureFormats.Contains(Format, StringComparer.Ordinal))
            {
                Format = PairingPolicyCatalog.SignatureFormats[0];
            }

            // The parser is refilled whenever it is blank, whatever the new kind is.
            if (string.IsNullOrWhiteSpace(Parser))
            {
                Parser = PairingPolicyCatalog.SidecarParsers[0];
            }
        }
    }
}
