using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace ZenbeTra.Controls.Buttons
{
    /// <summary>
    /// A button that also runs a command when the pointer is pressed on it and another when it is
    /// released (the PTZ arrows: move while held, stop on release).
    /// </summary>
    public class CustomButton : Button
    {
        public static readonly StyledProperty<ICommand> PointerPressedCommandProperty =
            AvaloniaProperty.Register<CustomButton, ICommand>(nameof(PointerPressedCommand));

        public static readonly StyledProperty<object> PointerPressedCommandParameterProperty =
            AvaloniaProperty.Register<CustomButton, object>(nameof(PointerPressedCommandParameter));

        public static readonly StyledProperty<ICommand> PointerReleasedCommandProperty =
            AvaloniaProperty.Register<CustomButton, ICommand>(nameof(PointerReleasedCommand));

        public static readonly StyledProperty<object> PointerReleasedCommandParameterProperty =
            AvaloniaProperty.Register<CustomButton, object>(nameof(PointerReleasedCommandParameter));

        protected override Type StyleKeyOverride => typeof(Button);

        public ICommand PointerPressedCommand
        {
            get => GetValue(PointerPressedCommandProperty);
            set => SetValue(PointerPressedCommandProperty, value);
        }

        public object PointerPressedCommandParameter
        {
            get => GetValue(PointerPressedCommandParameterProperty);
            set => SetValue(PointerPressedCommandParameterProperty, value);
        }

        public ICommand PointerReleasedCommand
        {
            get => GetValue(PointerReleasedCommandProperty);
            set => SetValue(PointerReleasedCommandProperty, value);
        }

        public object PointerReleasedCommandParameter
        {
            get => GetValue(PointerReleasedCommandParameterProperty);
            set => SetValue(PointerReleasedCommandParameterProperty, value);
        }

        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);
            if (PointerPressedCommand?.CanExecute(PointerPressedCommandParameter) == true)
                PointerPressedCommand.Execute(PointerPressedCommandParameter);
        }

        protected override void OnPointerReleased(PointerReleasedEventArgs e)
        {
            base.OnPointerReleased(e);
            if (PointerReleasedCommand?.CanExecute(PointerReleasedCommandParameter) == true)
                PointerReleasedCommand.Execute(PointerReleasedCommandParameter);
        }
    }
}
