/*
 * Extends TextBox so that each change to Text is post-processed after a short wait. The text is
 * either reduced to digits and clamped to Minimum and Maximum, or rewritten with the regular
 * expression Pattern and Replacement. A static class handler on TextProperty sends every text
 * change to OnTextPropertyChanged, and an isBusy flag drops any change that arrives while one is
 * being processed, including the change caused by the method's own Text assignment. Key releases
 * run an optional command, and binding validation errors can be shown as the tooltip, with the
 * tooltip captured when the template was applied put back afterwards.
 */
using System;
using System.Reactive;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;

namespace ZenbeTra.Controls.TextBoxes
{
    public class CustomTextBox : TextBox
    {
        public static readonly StyledProperty<string> PatternProperty =
            AvaloniaProperty.Register<CustomTextBox, string>(nameof(Pattern), string.Empty);

        public static readonly StyledProperty<string> ReplacementProperty =
            AvaloniaProperty.Register<CustomTextBox, string>(nameof(Replacement), string.Empty);

        public static readonly StyledProperty<bool> IsOnlyNumbersProperty =
            AvaloniaProperty.Register<CustomTextBox, bool>(nameof(IsOnlyNumbers), false);

        public static readonly StyledProperty<bool> IsShowsErrorInTooltipProperty =
            AvaloniaProperty.Register<CustomTextBox, bool>(nameof(IsShowsErrorInTooltip), true);

        public static readonly StyledProperty<double?> MaximumProperty =
            AvaloniaProperty.Register<CustomTextBox, double?>(nameof(Maximum));

        public static readonly StyledProperty<double?> MinimumProperty =
            AvaloniaProperty.Register<CustomTextBox, double?>(nameof(Minimum));

        public static readonly StyledProperty<ICommand> OnKeyUpCommandProperty =
            AvaloniaProperty.Register<CustomTextBox, ICommand>(nameof(OnKeyUpCommand));

        public static readonly StyledProperty<object> OnKeyUpCommandParameterProperty =
            AvaloniaProperty.Register<CustomTextBox, object>(nameof(OnKeyUpCommandParameter));

        /// <summary>
        /// This is the number of milliseconds OnTextPropertyChanged waits after setting isBusy; any
        /// text change arriving during that wait is dropped.
        /// </summary>
        private const int Delay = 10;
        /// <summary>
        /// The flag stays set for a whole processing pass, so overlapping changes and the nested
        /// change from assigning Text return at once.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// This holds the tooltip captured in OnApplyTemplate, which is restored once a validation
        /// error clears.
        /// </summary>
        private object _tip;
        private bool _isAppliedTemplate;

        /// <summary>
        /// The handler is registered once for the type; its control argument is the instance whose
        /// Text changed, so each box handles only its own changes.
        /// </summary>
        static CustomTextBox()
            => TextProperty
              .Changed.AddClassHandler<CustomTextBox>((control, eventArgs) => control.OnTextPropertyChanged(control, eventArgs));

        public ICommand OnKeyUpCommand
        {
            get => GetValue(OnKeyUpCommandProperty);
            set => SetValue(OnKeyUpCommandProperty, value);
        }

        public object OnKeyUpCommandParameter
        {
            get => GetValue(OnKeyUpCommandParameterProperty);
            set => SetValue(OnKeyUpCommandParameterProperty, value);
        }

        public double? Minimum
        {
            get => GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double? Maximum
        {
            get => GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public bool IsOnlyNumbers
        {
            get => GetValue(IsOnlyNumbersProperty);
            set => SetValue(IsOnlyNumbersProperty, value);
        }

        public bool IsShowsErrorInTooltip
        {
            get => GetValue(IsShowsErrorInTooltipProperty);
            set => SetValue(IsShowsErrorInTooltipProperty, value);
        }

        public string Pattern
        {
            get => GetValue(PatternProperty);
            set => SetValue(PatternProperty, value);
        }

        public string Replacement
        {
            get => GetValue(ReplacementProperty);
            set => SetValue(ReplacementProperty, value);
        }

        protected override Type StyleKeyOverride => typeof(TextBox);

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // The command runs before the base key-up handling, and CanExecute is not checked
            // first.
            OnKeyUpCommand?.Execute(OnKeyUpCommandParameter);
            base.OnKeyUp(e);
        }

        /// <summary>
        /// Being async void, this method is not awaited by the class handler, so the rewrite
        /// happens after the property change notification has already returned.
        /// </summary>
        private async void OnTextPropertyChanged(CustomTextBox control, AvaloniaPropertyChangedEventArgs eventArgs)
        {
            if (isBusy)
                return;

            isBusy = true;

            await Task.Delay(Delay);

            // IsOnlyNumbers takes precedence. Pattern is applied only when that flag is false,
            // Pattern and Text are both non-empty, and the current Text matches; for example,
            // Pattern "[^a-z]" with an empty Replacement turns "ab1c" into "abc".
            if (IsOnlyNumbers) ValidationOnlyNumebers(eventArgs);
            else if (!string.IsNullOrEmpty(Pattern)
                     && !string.IsNullOrEmpty(Text)
                     && Regex.IsMatch(Text, Pattern))
                Text = Regex.Replace(Text, Pattern, Replacement);

            isBusy = false;
        }

        /// <summary>
        /// This works on the value that triggered the change, not on Text as it stands after the
        /// wait. Every non-digit is stripped before int parsing, so "1a2" gives 12, and with
        /// Minimum 20 that becomes 20. A string with no digits, or with more digits than an int can
        /// hold, fails TryParse and clears Text. A null new value matches neither branch and leaves
        /// Text as it is.
        /// </summary>
        private void ValidationOnlyNumebers(AvaloniaPropertyChangedEventArgs eventArgs)
        {
            if (eventArgs.NewValue is string valueString)
            {
                if (int.TryParse(Regex.Replace(valueString, "[^0-9]", ""), out var result))
                {
                    // Only one bound is applied. A value below Minimum is raised to the truncated
                    // Minimum, and Maximum is checked only when Minimum did not apply.
                    if (Minimum.HasValue && result < Minimum) result = (int)Minimum;
                    else if (Maximum.HasValue && result > Maximum) result = (int)Maximum;

                    // A result of zero clears the box, so "000" becomes empty, while "007" becomes
                    // "7".
                    Text = result == 0 ? null : result.ToString();
                }
                else Text = null;
            }
            else if (eventArgs.NewValue is string valueDefault && valueDefault == string.Empty) Text = null;
        }

        /// <summary>
        /// While a binding reports an error, its message becomes the tooltip, and the saved tooltip
        /// is restored once error is null. Before the template is applied, or when
        /// IsShowsErrorInTooltip is false, only the base handling runs.
        /// </summary>
        protected override void UpdateDataValidation(AvaloniaProperty property, BindingValueType state, Exception error)
        {
            base.UpdateDataValidation(property, state, error);

            if (!_isAppliedTemplate || !IsShowsErrorInTooltip) return;

            if (error != null) ToolTip.SetTip(this, error.Message);
            else ToolTip.SetTip(this, _tip);
        }

        /// <summary>
        /// The tooltip present when the template applies is saved as the one to restore, and the
        /// flag then allows UpdateDataValidation to swap tooltips.
        /// </summary>
        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);

            _tip                 = ToolTip.GetTip(this);
            _isAppliedTemplate = true;
        }
    }
}
