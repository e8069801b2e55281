// Stand-in for the MessageBox.Avalonia package (namespace MsBox.Avalonia), which NuGet does not
// serve here. It holds only what QuataVik calls: a standard message box with its buttons, built as a
// plain Avalonia 12 window.
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using MsBox.Avalonia.Base;
using MsBox.Avalonia.Enums;

namespace MsBox.Avalonia.Enums
{
    public enum ButtonEnum { Ok, YesNo, OkCancel, OkAbort, YesNoCancel, YesNoAbort }

    public enum ButtonResult { Ok, Yes, No, Abort, Cancel, None }

    public enum Icon { None, Battery, Database, Error, Folder, Forbidden, Info, Plus, Question, Setting, SpeakerLess, SpeakerMore, Stop, Stopwatch, Success, Warning, Wifi }
}

namespace MsBox.Avalonia.Base
{
    public interface IMsBox<T>
    {
        Task<T> ShowAsync();
        Task<T> ShowWindowDialogAsync(Window owner);
    }
}

namespace MsBox.Avalonia
{
    public static class MessageBoxManager
    {
        public static IMsBox<ButtonResult> GetMessageBoxStandard(string title, string text, ButtonEnum @enum = ButtonEnum.Ok, Icon icon = Icon.None)
            => new StandardMessageBox(title, text, @enum, icon);
    }

    internal sealed class StandardMessageBox : IMsBox<ButtonResult>
    {
        private readonly string _title;
        private readonly string _text;
        private readonly ButtonEnum _buttons;
        private readonly Icon _icon;

        public StandardMessageBox(string title, string text, ButtonEnum buttons, Icon icon)
        {
            _title = title;
            _text = text;
            _buttons = buttons;
            _icon = icon;
        }

        public Task<ButtonResult> ShowAsync()
        {
            var owner = (global::Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
            if (owner is { IsVisible: true })
            {
                return ShowWindowDialogAsync(owner);
            }

            var window = Build(out var result);
            var done = new TaskCompletionSource<ButtonResult>();
            window.Closed += (_, _) => done.TrySetResult(result());
            window.Show();
            return done.Task;
        }

        public async Task<ButtonResult> ShowWindowDialogAsync(Window owner)
        {
            var window = Build(out var result);
            await window.ShowDialog(owner);
            return result();
        }

        private Window Build(out Func<ButtonResult> result)
        {
            var chosen = ButtonResult.None;
            result = () => chosen;
            var window = new Window
            {
                Title = _title,
                SizeToContent = SizeToContent.WidthAndHeight,
                MinWidth = 280,
                MaxWidth = 640,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                CanResize = false,
            };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Spacing = 8 };
            foreach (var value in ButtonsOf(_buttons))
            {
                var button = new Button { Content = value.ToString(), MinWidth = 72 };
                button.Click += (_, _) =>
                {
                    chosen = value;
                    window.Close();
                };
                buttons.Children.Add(button);
            }

            var body = new StackPanel { Margin = new global::Avalonia.Thickness(16), Spacing = 16 };
            if (_icon != Icon.None)
            {
                body.Children.Add(new TextBlock { Text = _icon.ToString(), FontWeight = global::Avalonia.Media.FontWeight.Bold });
            }

            body.Children.Add(new TextBlock { Text = _text, TextWrapping = global::Avalonia.Media.TextWrapping.Wrap });
            body.Children.Add(buttons);
            window.Content = body;
            return window;
        }

        private static ButtonResult[] ButtonsOf(ButtonEnum buttons) => buttons switch
        {
            ButtonEnum.YesNo => [ButtonResult.Yes, ButtonResult.No],
            ButtonEnum.OkCancel => [ButtonResult.Ok, ButtonResult.Cancel],
            ButtonEnum.OkAbort => [ButtonResult.Ok, ButtonResult.Abort],
            ButtonEnum.YesNoCancel => [ButtonResult.Yes, ButtonResult.No, ButtonResult.Cancel],
            ButtonEnum.YesNoAbort => [ButtonResult.Yes, ButtonResult.No, ButtonResult.Abort],
            _ => [ButtonResult.Ok],
        };
    }
}
