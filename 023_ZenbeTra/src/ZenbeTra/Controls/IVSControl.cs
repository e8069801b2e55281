using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using System;
using System.Windows.Input;

namespace ZenbeTra.Controls
{
    /// <summary>
    /// Represents the IVS control responsible for managing IVS-related controls.
    /// </summary>
    public class IVSControl : TemplatedControl
    {
        private const string PART_ExpanderButton = "PART_ExpanderButton";
        private Button? _expanderButton;
        private IDisposable? _expanderButtonDispose;
        /// <summary>
        /// Nullable so that an unknown playback direction can be told apart from forward playback;
        /// null hides the control.
        /// </summary>
        public static readonly StyledProperty<bool?> IsPlayBackReverseProperty =
            AvaloniaProperty.Register<IVSControl, bool?>(nameof(IsPlayBackReverse));

        /// <summary>
        /// Identifies the <see cref="IsExpanded"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<bool> IsExpandedProperty =
            AvaloniaProperty.Register<IVSControl, bool>(nameof(IsExpanded));

        /// <summary>
        /// Identifies the <see cref="IsIVSEnable"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<bool> IsIVSEnableProperty =
            AvaloniaProperty.Register<IVSControl, bool>(nameof(IsIVSEnable));

        /// <summary>
        /// Identifies the <see cref="IsIVSRuleEnable"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<bool> IsIVSRuleEnableProperty =
            AvaloniaProperty.Register<IVSControl, bool>(nameof(IsIVSRuleEnable));

        /// <summary>
        /// Identifies the <see cref="IsIVSAlarmEventEnable"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<bool> IsIVSAlarmEventEnableProperty =
            AvaloniaProperty.Register<IVSControl, bool>(nameof(IsIVSAlarmEventEnable));

        /// <summary>
        /// Identifies the <see cref="IsIVSMotionDetectionEnable"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<bool> IsIVSMotionDetectionEnableProperty =
            AvaloniaProperty.Register<IVSControl, bool>(nameof(IsIVSMotionDetectionEnable));

        /// <summary>
        /// Identifies the <see cref="IVSChangedCommand"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<ICommand?> IVSChangedCommandProperty =
            AvaloniaProperty.Register<IVSControl, ICommand?>(nameof(IVSChangedCommand));

        /// <summary>
        /// Identifies the <see cref="IVSChangedCommandParameterProperty"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<object?> IVSChangedCommandParameterProperty =
            AvaloniaProperty.Register<IVSControl, object?>(nameof(IVSChangedCommandParameter));

        /// <summary>
        /// Initializes the static members of the <see cref="IVSControl"/> class.
        /// </summary>
        static IVSControl()
        {
            // Visibility is driven only by changes to IsPlayBackReverse, so the control keeps its
            // initial IsVisible until that property is first set to a new value.
            IsPlayBackReverseProperty.Changed.AddClassHandler<IVSControl>((x, e) => x.OnIsPlayBackReverseChanged(e));
        }

        private void OnIsPlayBackReverseChanged(AvaloniaPropertyChangedEventArgs e)
        {
            // The control is shown only when playback is known to be forward: a null value hides
            // it just as true does.
            IsVisible = e.NewValue is not null && e.NewValue is bool val && val is false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether playback runs in reverse.
        /// </summary>
        public bool? IsPlayBackReverse
        {
            get => GetValue(IsPlayBackReverseProperty);
            set => SetValue(IsPlayBackReverseProperty, value);
        }
        /// <summary>
        /// Gets or sets a value indicating whether the IVS control is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get => GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }
        /// <summary>
        /// Gets or sets a value indicating whether IVS is enabled.
        /// </summary>
        public bool IsIVSEnable
        {
            get => GetValue(IsIVSEnableProperty);
            set => SetValue(IsIVSEnableProperty, value);
        }
        /// <summary>
        /// Gets or sets a value indicating whether IVS rule is enabled.
        /// </summary>
        public bool IsIVSRuleEnable
        {
            get => GetValue(IsIVSRuleEnableProperty);
            set => SetValue(IsIVSRuleEnableProperty, value);
        }
        /// <summary>
        /// Gets or sets a value indicating whether IVS alarm event is enabled.
        /// </summary>
        public bool IsIVSAlarmEventEnable
        {
            get => GetValue(IsIVSAlarmEventEnableProperty);
            set => SetValue(IsIVSAlarmEventEnableProperty, value);
        }
        /// <summary>
        /// Gets or sets a value indicating whether IVS motion detection is enabled.
        /// </summary>
        public bool IsIVSMotionDetectionEnable
        {
            get => GetValue(IsIVSMotionDetectionEnableProperty);
            set => SetValue(IsIVSMotionDetectionEnableProperty, value);
        }
        /// <summary>
        /// Gets or sets the command to be executed when the IVS settings change.
        /// </summary>
        public ICommand? IVSChangedCommand
        {
            get => GetValue(IVSChangedCommandProperty);
            set => SetValue(IVSChangedCommandProperty, value);
        }
        /// <summary>
        /// Gets or sets the parameter to be passed to the IVS change command.
        /// </summary>
        public object? IVSChangedCommandParameter
        {
            get => GetValue(IVSChangedCommandParameterProperty);
            set => SetValue(IVSChangedCommandParameterProperty, value);
        }

        /// <summary>
        /// Each template application adds a new handler without disposing the one from the previous
        /// template.
        /// </summary>
        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);

            // The template part is optional; without a part of this name the control never toggles
            // IsExpanded from the UI.
            _expanderButton = e.NameScope.Find<Button>(PART_ExpanderButton);
            if (_expanderButton is not null)
            {
                // Tunnel routing lets the toggle run before the button itself handles the press,
                // so IsExpanded flips on pointer down rather than on click.
                _expanderButtonDispose = _expanderButton.AddDisposableHandler(InputElement.PointerPressedEvent, ExpanderButtonPressed, RoutingStrategies.Tunnel);
            }
        }

        /// <summary>
        /// Every pointer press inverts IsExpanded, including a right or middle button press.
        /// </summary>
        private void ExpanderButtonPressed(object? sender, PointerPressedEventArgs e)
        {
            IsExpanded = !IsExpanded;
        }
    }
}
