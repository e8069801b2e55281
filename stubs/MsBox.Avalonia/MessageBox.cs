// Stand-in for MsBox.Avalonia: the message box window, its parameters and results, with the members
// obveLin calls. The box is a plain window: title, message, one button per definition.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using MsBox.Avalonia.Base;
using MsBox.Avalonia.Dto;
using MsBox.Avalonia.Enums;
using MsBox.Avalonia.Models;

namespace MsBox.Avalonia.Enums
{
    public enum ButtonEnum { Ok, YesNo, OkCancel, OkAbort, YesNoCancel, YesNoAbort }
    public enum ButtonResult { Ok, Yes, No, Abort, Cancel, None }
    public enum Icon { None, Battery, Database, Error, Folder, Forbidden, Info, Plus, Question, Setting, SpeakerLess, SpeakerMore, Stop, Stopwatch, Wifi, Warning, Success }
}

namespace MsBox.Avalonia.Models
{
    public class ButtonDefinition
    {
        public string Name { get; set; } = "";
        public bool IsDefault { get; set; }
        public bool IsCancel { get; set; }
    }
}

namespace MsBox.Avalonia.Dto
{
    public abstract class AbstractMessageBoxParams
    {
        public string ContentTitle { get; set; } = "";
        public string ContentMessage { get; set; } = "";
        public Icon Icon { get; set; } = Icon.None;
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        public bool Topmost { get; set; }
        public bool CloseOnClickAway { get; set; }
        public WindowStartupLocation WindowStartupLocation { get; set; } = WindowStartupLocation.CenterOwner;
    }

    public class MessageBoxStandardParams : AbstractMessageBoxParams
    {
        public ButtonEnum ButtonDefinitions { get; set; } = ButtonEnum.Ok;
    }

    public class MessageBoxCustomParams : AbstractMessageBoxParams
    {
        public IEnumerable<ButtonDefinition> ButtonDefinitions { get; set; } = [];
    }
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
        public static IMsBox<string> GetMessageBoxCustom(MessageBoxCustomParams @params) =>
            new MsBox<string>(@params, @params.ButtonDefinitions.Select(b => (b.Name, b.Name, b.IsDefault, b.IsCancel)).ToList(),
                @params.ButtonDefinitions.FirstOrDefault(b => b.IsCancel)?.Name ?? "");

        public static IMsBox<ButtonResult> GetMessageBoxStandard(MessageBoxStandardParams @params)
        {
            var buttons = @params.ButtonDefinitions switch
            {
                ButtonEnum.YesNo => new[] { ButtonResult.Yes, ButtonResult.No },
                ButtonEnum.OkCancel => [ButtonResult.Ok, ButtonResult.Cancel],
                ButtonEnum.OkAbort => [ButtonResult.Ok, ButtonResult.Abort],
                ButtonEnum.YesNoCancel => [ButtonResult.Yes, ButtonResult.No, ButtonResult.Cancel],
                ButtonEnum.YesNoAbort => [ButtonResult.Yes, ButtonResult.No, ButtonResult.Abort],
                _ => [ButtonResult.Ok],
            };
            return new MsBox<ButtonResult>(@params,
                buttons.Select((b, i) => (b.ToString(), b, i == 0, b is ButtonResult.Cancel or ButtonResult.No or ButtonResult.Abort)).ToList(),
                ButtonResult.None);
        }

        public static MessageBoxStandardParams StandardParams(string title, string text, ButtonEnum buttons = ButtonEnum.Ok, Icon icon = Icon.None) =>
            new() { ContentTitle = title, ContentMessage = text, ButtonDefinitions = buttons, Icon = icon };
    }

    /// <summary>
    /// The box window; the result is the clicked button's value, or the closed value when the window
    /// is closed otherwise.
    /// </summary>
    internal sealed class MsBox<T>(AbstractMessageBoxParams @params, List<(string Label, T Value, bool IsDefault, bool IsCancel)> buttons, T closedValue) : IMsBox<T>
    {
        private Window Build(TaskCompletionSource<T> result)
        {
            var window = new Window
            {
                Title = @params.ContentTitle,
                SizeToContent = SizeToContent.WidthAndHeight,
                MaxWidth = @params.MaxWidth,
                CanResize = false,
                Topmost = @params.Topmost,
                WindowStartupLocation = @params.WindowStartupLocation,
            };
            var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (var (label, value, isDefault, isCancel) in buttons)
            {
                var button = new Button { Content = label, IsDefault = isDefault, IsCancel = isCancel };
                button.Click += (_, _) => { result.TrySetResult(value); window.Close(); };
                row.Children.Add(button);
            }
            var text = @params.Icon == Icon.None ? @params.ContentMessage : $"{@params.Icon}: {@params.ContentMessage}";
            window.Content = new StackPanel
            {
                Margin = new Thickness(16),
                Spacing = 16,
                Children = { new TextBlock { Text = text, TextWrapping = global::Avalonia.Media.TextWrapping.Wrap }, row },
            };
            window.Closed += (_, _) => result.TrySetResult(closedValue);
            return window;
        }

        public Task<T> ShowAsync()
        {
            var result = new TaskCompletionSource<T>();
            Build(result).Show();
            return result.Task;
        }

        public Task<T> ShowWindowDialogAsync(Window owner)
        {
            var result = new TaskCompletionSource<T>();
            Build(result).ShowDialog(owner);
            return result.Task;
        }
    }
}
