/*
 * Turns a templated control's buttons into noise-reduction state changes. After the template is
 * applied, it finds two named parts and attaches pointer handlers to them. Pressing the expander
 * button flips the nullable IsExpanded value. Releasing the toggle button flips IsNoiseReduction,
 * sends the new value to ChangeNoiseReductionCommand, and keeps the toggle disabled for a fixed
 * delay. The handler subscriptions are kept as disposables so that each template application
 * replaces the previous ones.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ZenbeTra.Controls
{
    /// <summary>
    /// Represents a control for removing/applying noise reduction in a media player.
    /// </summary>
    public class NoiseReductionControl : TemplatedControl
    {
        /// <summary>
        /// Both part names must match the names in the control template exactly, including their
        /// different "PART_" and "Part_" casing, or Find returns null and no handler is attached.
        /// </summary>
        private const string PART_ExpanderButton = "PART_ExpanderButton";
        private const string Part_ToggleButton = "Part_ToggleButton";
        /// <summary>
        /// Time in milliseconds that the toggle stays disabled after each release.
        /// </summary>
        private const int NoiseReductionMillisecondsDelay = 1500;

        private Button? _expanderButton;
        private ToggleButton? _toggleButton;
        /// <summary>
        /// These subscriptions are held so they can be disposed when the template is applied again.
        /// </summary>
        private IDisposable? _expanderButtonPressedDispose;
        private IDisposable? _toggleButtonPressedDispose;

        /// <summary>
        /// Identifies the <see cref="ChangeNoiseReductionCommandProperty"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<ICommand?> ChangeNoiseReductionCommandProperty =
            AvaloniaProperty.Register<FishEyeControl, ICommand?>(nameof(ChangeNoiseReductionCommand), enableDataValidation: true);

        /// <summary>
        /// Identifies the <see cref="IsExpandedProperty"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<bool?> IsExpandedProperty =
            AvaloniaProperty.Register<NoiseReductionControl, bool?>(nameof(IsExpanded), enableDataValidation: true);

        /// <summary>
        /// Identifies the <see cref="IsNoiseReductionProperty"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<bool> IsNoiseReductionProperty =
            AvaloniaProperty.Register<NoiseReductionControl, bool>(nameof(IsNoiseReduction));

        /// <summary>
        /// Nullable value with a default of 0.0, so it reads 0.0 until something sets it.
        /// </summary>
        public static readonly StyledProperty<double?> NoiseReductionValueProperty =
            AvaloniaProperty.Register<NoiseReductionControl, double?>(nameof(NoiseReductionValue), 0.0d);

        /// <summary>
        /// Gets or sets the command to change noise reduction.
        /// </summary>
        public ICommand? ChangeNoiseReductionCommand
        {
            get => GetValue(ChangeNoiseReductionCommandProperty);
            set => SetValue(ChangeNoiseReductionCommandProperty, value);
        }
        /// <summary>
        /// Gets or sets a value indicating whether the control is expanded.
        /// </summary>
        public bool? IsExpanded
        {
            get => GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }
        /// <summary>
        /// Gets or sets a value indicating whether noise reduction is enabled.
        /// </summary>
        public bool IsNoiseReduction
        {
            get => GetValue(IsNoiseReductionProperty);
            set => SetValue(IsNoiseReductionProperty, value);
        }

        public double? NoiseReductionValue
        {
            get => GetValue(NoiseReductionValueProperty);
            set => SetValue(NoiseReductionValueProperty, value);
        }

        /// <summary>
        /// Styles that target NoiseReductionControl also match subclasses, so a derived control
        /// uses the same template.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(NoiseReductionControl);

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);

            // Disposing the old subscriptions first stops a reapplied template from leaving
            // handlers on the old parts.
            _expanderButtonPressedDispose?.Dispose();
            _toggleButtonPressedDispose?.Dispose();

            _expanderButton = e.NameScope.Find<Button>(PART_ExpanderButton);
            _toggleButton = e.NameScope.Find<ToggleButton>(Part_ToggleButton);

            if (_expanderButton is not null)
            {
                // The tunnel phase delivers the press to this handler before the button itself
                // processes it.
                _expanderButtonPressedDispose = _expanderButton.AddDisposableHandler(InputElement.PointerPressedEvent, OnExpanderButtonPressed, RoutingStrategies.Tunnel);
            }

            if (_toggleButton is not null)
            {
                _toggleButtonPressedDispose = _toggleButton.AddDisposableHandler(InputElement.PointerReleasedEvent, OnToggleButtonReleased, RoutingStrategies.Tunnel);
            }
        }

        /// <summary>
        /// The async void handler returns to the UI loop at the await, so the toggle is re-enabled
        /// later on the UI thread.
        /// </summary>
        private async void OnToggleButtonReleased(object? sender, PointerReleasedEventArgs e)
        {
            if (sender is not ToggleButton toggle)
            {
                return;
            }

            // Disabling the toggle blocks further releases until the delay ends, so rapid clicks
            // cannot queue several command calls.
            toggle.IsEnabled = false;
            IsNoiseReduction = !IsNoiseReduction;
            // The command receives the value after the flip: if the flag was false, Execute(true)
            // is called.
            ChangeNoiseReductionCommand?.Execute(IsNoiseReduction);
            await Task.Delay(NoiseReductionMillisecondsDelay);
            toggle.IsEnabled = true;
        }

        private void OnExpanderButtonPressed(object? sender, PointerPressedEventArgs e)
        {
            // True becomes false and false becomes true, but null stays null, so a control that
            // starts with null never expands through this button.
            IsExpanded = IsExpanded.HasValue ? !IsExpanded.Value : null;
        }
    }
}
