/*
 * Extends the standard Slider so that bound commands can react to presses and releases of the
 * template's decrease and increase buttons and to the start and end of a thumb drag.
 * OnApplyTemplate looks up the two named template buttons and attaches pointer handlers, keeping
 * each subscription as a disposable so that a later template application can detach the old ones
 * first. The thumb-drag overrides keep IsThumbDragging and the :dragging pseudo-class in step, run
 * the matching command, and then hand over to the base Slider. StyleKeyOverride points at Slider,
 * so the ordinary Slider theme supplies the template and its named parts.
 */
using System;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace ZenbeTra.Controls.Sliders
{
    /// <summary>
    /// Declares the :dragging pseudo-class, so styles can target the slider while its thumb is
    /// being dragged; SetPseudoClasses turns it on and off.
    /// </summary>
    [PseudoClasses(_Dragging)]
    public class CustomSlider : Slider
    {
        public static readonly StyledProperty<ICommand> DecreaseButtonPressedCommandProperty =
            AvaloniaProperty.Register<CustomSlider, ICommand>(nameof(DecreaseButtonPressedCommand));

        public static readonly StyledProperty<ICommand> DecreaseButtonReleasedCommandProperty =
            AvaloniaProperty.Register<CustomSlider, ICommand>(nameof(DecreaseButtonReleasedCommand));

        public static readonly StyledProperty<ICommand> IncreaseButtonPressedCommandProperty =
            AvaloniaProperty.Register<CustomSlider, ICommand>(nameof(IncreaseButtonPressedCommand));

        public static readonly StyledProperty<ICommand> IncreaseButtonReleasedCommandProperty =
            AvaloniaProperty.Register<CustomSlider, ICommand>(nameof(IncreaseButtonReleasedCommand));

        public static readonly StyledProperty<object> DecreaseButtonPressedCommandParameterProperty =
            AvaloniaProperty.Register<CustomSlider, object>(nameof(DecreaseButtonPressedCommandParameter));

        public static readonly StyledProperty<object> DecreaseButtonReleasedCommandParameterProperty =
            AvaloniaProperty.Register<CustomSlider, object>(nameof(DecreaseButtonReleasedCommandParameter));

        public static readonly StyledProperty<object> IncreaseButtonPressedCommandParameterProperty =
            AvaloniaProperty.Register<CustomSlider, object>(nameof(IncreaseButtonPressedCommandParameter));

        public static readonly StyledProperty<object> IncreaseButtonReleasedCommandParameterProperty =
            AvaloniaProperty.Register<CustomSlider, object>(nameof(IncreaseButtonReleasedCommandParameter));

        public static readonly StyledProperty<ICommand> ThumbDragCompletedCommandProperty =
            AvaloniaProperty.Register<CustomSlider, ICommand>(nameof(ThumbDragCompletedCommand));

        public static readonly StyledProperty<ICommand> ThumbDragStartedCommandProperty =
            AvaloniaProperty.Register<CustomSlider, ICommand>(nameof(ThumbDragStartedCommand));

        public static readonly StyledProperty<object> ThumbDragCompletedCommandParameterProperty =
            AvaloniaProperty.Register<CustomSlider, object>(nameof(ThumbDragCompletedCommandParameter));

        public static readonly StyledProperty<object> ThumbDragStartedCommandParameterProperty =
            AvaloniaProperty.Register<CustomSlider, object>(nameof(ThumbDragStartedCommandParameter));

        /// <summary>
        /// Because IsThumbDragging is a styled property, it can be bound and read from outside; the
        /// drag overrides set it to true on start and back to false on completion.
        /// </summary>
        public static readonly StyledProperty<bool> IsThumbDraggingProperty =
            AvaloniaProperty.Register<CustomSlider, bool>(nameof(IsThumbDragging));

        /// <summary>
        /// The pseudo-class name keeps its leading colon, as PseudoClasses.Set expects.
        /// </summary>
        private const string _Dragging      = ":dragging";
        private const string _Pressed       = ":pressed";
        /// <summary>
        /// These are the template part names looked up in OnApplyTemplate. If a template lacks one,
        /// the matching button field stays null and that button's two commands never run.
        /// </summary>
        private const string _PART_DecreaseButton = "PART_DecreaseButton";
        private const string _PART_IncreaseButton = "PART_IncreaseButton";

        /// <summary>
        /// These hold the buttons found at the most recent template application.
        /// </summary>
        private Button     _decreaseButton;
        private Button     _increaseButton;
        /// <summary>
        /// Each subscription returned by AddDisposableHandler is stored, so that the next
        /// OnApplyTemplate can detach it from the previous template's button before it subscribes
        /// to the new one.
        /// </summary>
        private IDisposable _decreaseButtonReleasedDispose;
        private IDisposable _decreaseButtonPressedDispose;
        private IDisposable _increaseButtonReleasedDispose;
        private IDisposable _increaseButtonPressedDispose;

        protected override Type StyleKeyOverride => typeof(Slider);

        public ICommand DecreaseButtonPressedCommand
        {
            get => GetValue(DecreaseButtonPressedCommandProperty);
            set => SetValue(DecreaseButtonPressedCommandProperty, value);
        }

        public ICommand DecreaseButtonReleasedCommand
        {
            get => GetValue(DecreaseButtonReleasedCommandProperty);
            set => SetValue(DecreaseButtonReleasedCommandProperty, value);
        }

        public ICommand IncreaseButtonPressedCommand
        {
            get => GetValue(IncreaseButtonPressedCommandProperty);
            set => SetValue(IncreaseButtonPressedCommandProperty, value);
        }

        public ICommand IncreaseButtonReleasedCommand
        {
            get => GetValue(IncreaseButtonReleasedCommandProperty);
            set => SetValue(IncreaseButtonReleasedCommandProperty, value);
        }

        public object DecreaseButtonPressedCommandParameter
        {
            get => GetValue(DecreaseButtonPressedCommandParameterProperty);
            set => SetValue(DecreaseButtonPressedCommandParameterProperty, value);
        }

        public object DecreaseButtonReleasedCommandParameter
        {
            get => GetValue(DecreaseButtonReleasedCommandParameterProperty);
            set => SetValue(DecreaseButtonReleasedCommandParameterProperty, value);
        }

        public object IncreaseButtonPressedCommandParameter
        {
            get => GetValue(IncreaseButtonPressedCommandParameterProperty);
            set => SetValue(IncreaseButtonPressedCommandParameterProperty, value);
        }

        public object IncreaseButtonReleasedCommandParameter
        {
            get => GetValue(IncreaseButtonReleasedCommandParameterProperty);
            set => SetValue(IncreaseButtonReleasedCommandParameterProperty, value);
        }

        public ICommand ThumbDragCompletedCommand
        {
            get => GetValue(ThumbDragCompletedCommandProperty);
            set => SetValue(ThumbDragCompletedCommandProperty, value);
        }

        public ICommand ThumbDragStartedCommand
        {
            get => GetValue(ThumbDragStartedCommandProperty);
            set => SetValue(ThumbDragStartedCommandProperty, value);
        }

        public object ThumbDragCompletedCommandParameter
        {
            get => GetValue(ThumbDragCompletedCommandParameterProperty);
            set => SetValue(ThumbDragCompletedCommandParameterProperty, value);
        }

        public object ThumbDragStartedCommandParameter
        {
            get => GetValue(ThumbDragStartedCommandParameterProperty);
            set => SetValue(ThumbDragStartedCommandParameterProperty, value);
        }

        public bool IsThumbDragging
        {
            get => GetValue(IsThumbDraggingProperty);
            set => SetValue(IsThumbDraggingProperty, value);
        }

        /// <summary>
        /// Each of the four button handlers executes its command with the matching parameter and
        /// does nothing when no command is bound. The event arguments are ignored, and Execute is
        /// called with no CanExecute check, so a bound command has to accept a call at any time.
        /// </summary>
        private void OnIncreaseButtonPressed(object   sender, PointerPressedEventArgs  e)
            => IncreaseButtonPressedCommand?.Execute(IncreaseButtonPressedCommandParameter);

        private void OnIncreaseButtonReleased(object  sender, PointerReleasedEventArgs e)
            => IncreaseButtonReleasedCommand?.Execute(IncreaseButtonReleasedCommandParameter);

        private void OnDecreaseButtonPressed(object   sender, PointerPressedEventArgs  e)
            => DecreaseButtonPressedCommand?.Execute(DecreaseButtonPressedCommandParameter);

        private void OnDecreaseButtonReleased(object  sender, PointerReleasedEventArgs e)
            => DecreaseButtonReleasedCommand?.Execute(DecreaseButtonReleasedCommandParameter);

        /// <summary>
        /// IsThumbDragging is set before the command runs, so a command that reads it already sees
        /// true; the base Slider handling comes last.
        /// </summary>
        protected override void OnThumbDragStarted(VectorEventArgs e)
        {
            // The guard limits the pseudo-class update to the change from not dragging to
            // dragging. A repeated start leaves the state alone but still runs the command.
            if (!IsThumbDragging)
            {
                IsThumbDragging = true;
                SetPseudoClasses();
            }

            ThumbDragStartedCommand?.Execute(ThumbDragStartedCommandParameter);
            base.OnThumbDragStarted(e);
        }

        /// <summary>
        /// This mirrors the start handler. The flag and pseudo-class change only if a drag was
        /// marked as running, while the completion command runs on every call.
        /// </summary>
        protected override void OnThumbDragCompleted(VectorEventArgs e)
        {
            if (IsThumbDragging)
            {
                IsThumbDragging = false;
                SetPseudoClasses();
            }

            // The completion command sees IsThumbDragging already false; the base Slider finishes
            // its own drag handling afterwards.
            ThumbDragCompletedCommand?.Execute(ThumbDragCompletedCommandParameter);
            base.OnThumbDragCompleted(e);
        }

        /// <summary>
        /// This runs on every template application. The old subscriptions are disposed first, so a
        /// re-templated slider does not keep firing commands from the previous template's buttons.
        /// </summary>
        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            // The null-conditional calls cover the first application, when no subscription exists
            // yet.
            _decreaseButtonReleasedDispose?.Dispose();
            _decreaseButtonPressedDispose?.Dispose();
            _increaseButtonReleasedDispose?.Dispose();
            _increaseButtonPressedDispose?.Dispose();

            // Find returns null when the template has no part of that name, and the null checks
            // below then skip subscribing for that button.
            _decreaseButton = e.NameScope.Find<Button>(_PART_DecreaseButton);
            _increaseButton = e.NameScope.Find<Button>(_PART_IncreaseButton);

            if (_decreaseButton != null)
            {
                // Handlers use the bubble route only. They also receive pointer events that a button
                // has already marked handled.
                _decreaseButtonReleasedDispose = _decreaseButton.AddDisposableHandler(InputElement.PointerReleasedEvent, OnDecreaseButtonReleased, RoutingStrategies.Bubble, true);
                _decreaseButtonPressedDispose  = _decreaseButton.AddDisposableHandler(InputElement.PointerPressedEvent, OnDecreaseButtonPressed, RoutingStrategies.Bubble, true);
            }

            // The increase button gets the same pair of bubble-route subscriptions as the decrease
            // button, including events already marked handled.
            if (_increaseButton != null)
            {
                _increaseButtonReleasedDispose = _increaseButton.AddDisposableHandler(InputElement.PointerReleasedEvent, OnIncreaseButtonReleased, RoutingStrategies.Bubble, true);
                _increaseButtonPressedDispose  = _increaseButton.AddDisposableHandler(InputElement.PointerPressedEvent, OnIncreaseButtonPressed, RoutingStrategies.Bubble, true);
            }

            // The base Slider applies its own template handling only after both buttons are wired.
            base.OnApplyTemplate(e);
        }

        /// <summary>
        /// This copies IsThumbDragging into the :dragging pseudo-class. Only the two drag overrides
        /// call it, so setting IsThumbDragging directly from outside leaves the pseudo-class
        /// unchanged.
        /// </summary>
        private void SetPseudoClasses()
            => PseudoClasses.Set(_Dragging, IsThumbDragging);
    }
}
