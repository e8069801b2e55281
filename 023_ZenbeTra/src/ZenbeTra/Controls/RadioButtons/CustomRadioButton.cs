using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using System.Windows.Input;

namespace ZenbeTra.Controls.RadioButtons
{
    /// <summary>
    /// Radio button that runs a command on pointer press and then, from the release, stays
    /// disabled for Delay milliseconds, so repeated clicks are ignored.
    /// </summary>
    public class CustomRadioButton : RadioButton
    {
        public static readonly StyledProperty<object> PointerPressedCommandParameterProperty =
            AvaloniaProperty.Register<CustomRadioButton, object>(nameof(PointerPressedCommandParameter));

        public static readonly StyledProperty<ICommand> PointerPressedCommandProperty =
            AvaloniaProperty.Register<CustomRadioButton, ICommand>(nameof(PointerPressedCommand));

        /// <summary>
        /// Lock duration in milliseconds. Zero turns the lock off and leaves only the command.
        /// </summary>
        public static readonly StyledProperty<int> DelayProperty =
            AvaloniaProperty.Register<CustomRadioButton, int>(nameof(Delay), DefaultDelay);

        private const int DefaultDelay = 1000;
        private       bool _isEnabled;

        public object PointerPressedCommandParameter
        {
            get => GetValue(PointerPressedCommandParameterProperty);
            set => SetValue(PointerPressedCommandParameterProperty, value);
        }

        public ICommand PointerPressedCommand
        {
            get => GetValue(PointerPressedCommandProperty);
            set => SetValue(PointerPressedCommandProperty, value);
        }

        public int Delay
        {
            get => GetValue(DelayProperty);
            set => SetValue(DelayProperty, value);
        }

        protected override System.Type StyleKeyOverride => typeof(RadioButton);

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);
            PointerPressedCommand?.Execute(PointerPressedCommandParameter);
        }

        /// <summary>
        /// The lock starts at the release, once the button has checked itself; disabled while
        /// pressed, it would never see the release that checks it.
        /// </summary>
        protected override async void OnPointerReleased(PointerReleasedEventArgs e)
        {
            base.OnPointerReleased(e);

            if (Delay != 0)
            {
                // The prior enabled state is saved so it can be restored after the delay, rather
                // than forcing the button enabled. A second press within the delay cannot happen
                // because the button is disabled.
                _isEnabled = IsEnabled;
                IsEnabled  = e.Handled = false;
                await Task.Delay(Delay);
                // The event has already finished routing by this point, so marking it handled
                // after the await has no effect on routing.
                e.Handled = true;
                IsEnabled = _isEnabled;
            }
        }
    }
}
