using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using QuataVik.Services.Abstractions;

namespace QuataVik.Views;

/// <summary>Builds the plain content of QuataVik's small dialogs: a message and a row of buttons.</summary>
internal static class DialogContent
{
    internal static Control Build(string message, params (string Text, Action OnClick)[] buttons)
    {
        var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Spacing = 8 };
        foreach (var (text, onClick) in buttons)
        {
            var button = new Button { Content = text, MinWidth = 80 };
            button.Click += (_, _) => onClick();
            row.Children.Add(button);
        }

        var panel = new StackPanel { Margin = new Avalonia.Thickness(16), Spacing = 16, MaxWidth = 480 };
        panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
        panel.Children.Add(row);
        return panel;
    }
}

/// <summary>Asks whether to run the failed action again with administrator rights; true to retry.</summary>
public sealed class ElevationRequestWindow : Window
{
    public ElevationRequestWindow()
        : this(string.Empty, "OK")
    {
    }

    public ElevationRequestWindow(string message, string confirmText)
    {
        Title = "QuataVik";
        SizeToContent = SizeToContent.WidthAndHeight;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        CanResize = false;
        Content = DialogContent.Build(message, (confirmText, () => Close(true)), (Properties.Resources.ResourceManager.GetString("BTN_CANCEL") ?? "Cancel", () => Close(false)));
    }
}

/// <summary>Asks whether to quit the app; quitting closes every window through the quit service.</summary>
public sealed class QuitConfirmWindow : Window
{
    public QuitConfirmWindow()
        : this(null)
    {
    }

    public QuitConfirmWindow(IQuitService? quitService)
    {
        Title = "QuataVik";
        SizeToContent = SizeToContent.WidthAndHeight;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        CanResize = false;
        Content = new InternalQuitConfirmView(() => Close(), quitService);
    }
}

/// <summary>Asks for the password that unlocks the storage browser; true when it was accepted.</summary>
public sealed class PasswordPromptDialog : Window
{
    public PasswordPromptDialog()
    {
        Title = "QuataVik";
        SizeToContent = SizeToContent.WidthAndHeight;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        CanResize = false;
        Content = new InternalPasswordPromptView(result => Close(result));
    }
}

/// <summary>Overlay content asking whether to quit.</summary>
public sealed class InternalQuitConfirmView : UserControl
{
    public InternalQuitConfirmView(Action onClose, IQuitService? quitService)
    {
        Content = DialogContent.Build(
            "Do you want to quit the application?",
            ("Quit", () =>
            {
                onClose();
                quitService?.CloseAllWindows();
            }),
            ("Cancel", onClose));
    }
}

/// <summary>Overlay content asking for the storage browser password.</summary>
public sealed class InternalPasswordPromptView : UserControl
{
    /// <summary>Set by QUATAVIK_S3_BROWSER_PASSWORD; without it the browser stays locked.</summary>
    private const string PasswordVariable = "QUATAVIK_S3_BROWSER_PASSWORD";

    public InternalPasswordPromptView(Action<bool> onResult)
    {
        var box = new TextBox { PasswordChar = '•', Watermark = "Password", MinWidth = 240 };
        var error = new TextBlock { Foreground = Brushes.Firebrick, IsVisible = false, Text = "Wrong password." };
        var panel = new StackPanel { Spacing = 8 };
        panel.Children.Add(box);
        panel.Children.Add(error);
        panel.Children.Add(DialogContent.Build(
            "Enter the password of the storage browser.",
            ("OK", () =>
            {
                var expected = Environment.GetEnvironmentVariable(PasswordVariable);
                if (!string.IsNullOrEmpty(expected) && string.Equals(box.Text, expected, StringComparison.Ordinal))
                {
                    onResult(true);
                    return;
                }

                error.IsVisible = true;
            }),
            ("Cancel", () => onResult(false))));
        Content = panel;
    }
}

/// <summary>Overlay content telling that the server could not be reached.</summary>
public sealed class InternalConnectFailedView : UserControl
{
    public InternalConnectFailedView(Action onClose)
    {
        Content = DialogContent.Build("The connection to the server failed. The app keeps trying in the background.", ("OK", onClose));
    }
}
