/*
 * Holds the editable state of one pairing condition: a selector draft, an operator, the value to
 * compare against, and a live preview of that value run as a regular expression over sample text.
 * The condition listens to its selector's PropertyChanged so that when the selector's capture
 * pattern, chosen capture or capture type changes, the operator choices are re-raised and an
 * operator that no longer fits the value type is reset to "equals". Changes to the compare value,
 * the operator or the sample text rebuild the preview and re-raise every property that reads from
 * it.
 */
using System;
using System.Collections.Generic;
using ReactiveUI;
using QuataVik.Services;
using QuataVik.Services.Abstractions;

namespace QuataVik.ViewModels
{
    /// <summary>One working condition: a source value and the value it is compared against.</summary>
    public sealed class PairingConditionDraft : ReactiveObject
    {
        /// <summary>
        /// The condition is subscribed to this instance's PropertyChanged from construction on; the
        /// Selector setter moves that subscription whenever the instance is replaced.
        /// </summary>
        private PairingSelectorDraft _selector = new PairingSelectorDraft();

        private string _equalsValue = string.Empty;

        private string _operator = "equals";

        private string _regexSampleText = "PATIENT-000123";

        /// <summary>
        /// Built once at construction with an empty pattern over the default sample, so the preview
        /// properties have a value before any edit.
        /// </summary>
        private PairingRegexPreviewResult _regexPreview = PairingRegexPreview.Build(string.Empty, "PATIENT-000123");

        public PairingConditionDraft()
        {
            _selector.PropertyChanged += OnSelectorPropertyChanged;
        }

        public PairingSelectorDraft Selector
        {
            get => _selector;
            set
            {
                // Assigning the same instance returns here, so the handler is not detached and
                // reattached and the operator is not re-normalized for nothing.
                if (ReferenceEquals(_selector, value))
                {
                    return;
                }
                // Detaching before the swap stops edits to the discarded selector from still
                // re-raising and re-normalizing this condition.
                _selector.PropertyChanged -= OnSelectorPropertyChanged;
                // A null assignment is replaced by a fresh selector, so Selector is never null and
                // the handler below always has an instance to attach to.
                this.RaiseAndSetIfChanged(ref _selector, value ?? new PairingSelectorDraft());
                _selector.PropertyChanged += OnSelectorPropertyChanged;
                this.RaisePropertyChanged(nameof(OperatorChoices));
                this.RaisePropertyChanged(nameof(CompareAsText));
                // Runs after the new selector is in place, because CompareAsText reads the new
                // selector's capture type.
                NormalizeOperatorForValueType();
            }
        }

        private void OnSelectorPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Only these three selector properties can change CaptureValueType; every other
            // selector change is ignored here.
            if (args.PropertyName == nameof(PairingSelectorDraft.CaptureValueType)
                || args.PropertyName == nameof(PairingSelectorDraft.CaptureValue)
                || args.PropertyName == nameof(PairingSelectorDraft.CapturePattern))
            {
                this.RaisePropertyChanged(nameof(OperatorChoices));
                this.RaisePropertyChanged(nameof(CompareAsText));
                NormalizeOperatorForValueType();
            }
        }

        /// <summary>
        /// True when the condition compares text, which follows the value type
        /// the selector's capture declares.
        /// </summary>
        public bool CompareAsText => string.Equals(Selector.CaptureValueType, "string", StringComparison.Ordinal);

        private void NormalizeOperatorForValueType()
        {
            // An operator is stranded when it does not fit the current type: ordering operators
            // under text comparison, string-only operators under typed comparison. For example, if
            // the chosen capture's declared type changes to "string" while the operator is one the
            // catalog counts as ordering, the operator falls back to "equals".
            var stranded = CompareAsText
                ? PairingPolicyCatalog.IsOrderingOperator(Operator)
                : PairingPolicyCatalog.IsStringOnlyOperator(Operator);
            if (stranded)
            {
                Operator = "equals";
            }
        }

        public string EqualsValue
        {
            get => _equalsValue;
            set
            {
                // Null becomes empty, and an unchanged value returns before the preview is
                // rebuilt.
                var next = value ?? string.Empty;
                if (string.Equals(_equalsValue, next, StringComparison.Ordinal))
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _equalsValue, next);
                // EqualsValue is the pattern the preview compiles, so every edit to it rebuilds
                // the preview.
                RebuildRegexPreview();
            }
        }

        public string Operator
        {
            get => _operator;
            set
            {
                // A null or blank operator becomes "equals", so Operator is never empty.
                var next = string.IsNullOrWhiteSpace(value) ? "equals" : value;
                if (string.Equals(_operator, next, StringComparison.Ordinal))
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _operator, next);
                this.RaisePropertyChanged(nameof(ValueLabel));
                this.RaisePropertyChanged(nameof(IsRegexOperator));
                // The preview is rebuilt on every operator change, whether or not the new operator
                // is "regex".
                RebuildRegexPreview();
            }
        }

        /// <summary>
        /// The comparisons the value type supports: the text operators for text,
        /// and equality plus ordering for typed values.
        /// </summary>
        public IReadOnlyList<string> OperatorChoices =>
            CompareAsText ? PairingPolicyCatalog.TextConditionOperators : TypedOperatorChoices;

        public string ValueLabel => PairingPolicyCatalog.ConditionValueLabel(Operator);

        public bool IsRegexOperator => string.Equals(Operator, "regex", StringComparison.Ordinal);

        /// <summary>
        /// A throwaway value the pattern is tried against for the preview.
        /// </summary>
        public string RegexSampleText
        {
            get => _regexSampleText;
            set
            {
                var next = value ?? string.Empty;
                if (string.Equals(_regexSampleText, next, StringComparison.Ordinal))
                {
                    return;
                }
                this.RaiseAndSetIfChanged(ref _regexSampleText, next);
                RebuildRegexPreview();
            }
        }

        public string RegexStatusText => _regexPreview.StatusText;

        public bool HasRegexProblem => _regexPreview.HasProblem;

        public string RegexPreviewHintText => _regexPreview.HintText;

        public bool HasRegexMatches => _regexPreview.MatchCount > 0;

        public IReadOnlyList<PairingRegexSegment> RegexSegments => _regexPreview.Segments;

        public IReadOnlyList<PairingRegexExplanationLine> RegexExplanation => _regexPreview.Explanation;

        public bool HasRegexExplanation => _regexPreview.Explanation.Count > 0;

        public System.Windows.Input.ICommand? RemoveCommand { get; internal set; }

        /// <summary>
        /// Selector is assigned first, so the clone's CompareAsText already follows the copied
        /// capture type when Operator is set; RemoveCommand is not copied.
        /// </summary>
        internal PairingConditionDraft Clone()
        {
            return new PairingConditionDraft
            {
                Selector = Selector.Clone(),
                EqualsValue = EqualsValue,
                Operator = Operator,
                RegexSampleText = RegexSampleText,
            };
        }

        private void RebuildRegexPreview()
        {
            // The whole result is replaced and each dependent property is raised, because all
            // seven read from _regexPreview and none of them would refresh otherwise.
            _regexPreview = PairingRegexPreview.Build(EqualsValue, RegexSampleText);
            this.RaisePropertyChanged(nameof(RegexStatusText));
            this.RaisePropertyChanged(nameof(HasRegexProblem));
            this.RaisePropertyChanged(nameof(RegexPreviewHintText));
            this.RaisePropertyChanged(nameof(HasRegexMatches));
            this.RaisePropertyChanged(nameof(RegexSegments));
            this.RaisePropertyChanged(nameof(RegexExplanation));
            this.RaisePropertyChanged(nameof(HasRegexExplanation));
        }

        // The comparisons offered for typed (non-text) values.
        private static readonly IReadOnlyList<string> TypedOperatorChoices = new[]
        {
            "equals",
            "notEquals",
            "greaterThan",
            "greaterOrEqual",
            "lessThan",
            "lessOrEqual",
        };
    }
}
