using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using ZenbeTra.CustomWindow;
using ZenbeTra.Cryptography;
using ZenbeTra.Dialogs;
using ZenbeTra.Dialogs.Prompt;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Tests;

public class DialogTests
{
    private static PromptDialogOption<T>[] Options<T>(Action<T> onConfirm) => new[]
    {
        new PromptDialogOption<T> { Caption = "OK", IsPrimary = true, Validate = true, Command = (_, v) => onConfirm(v), HotKey = new KeyGesture(Key.Enter) },
        new PromptDialogOption<T> { Caption = "Cancel", HotKey = new KeyGesture(Key.Escape) }
    };

    private static void Press(Window window, PhysicalKey key)
    {
        window.KeyPressQwerty(key, RawInputModifiers.None);
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public void TextPromptGivesWhatWasTypedOnlyWhenValid()
    {
        string result = null;
        var rule = new PromptDialogValidationRule<string> { Rule = v => !string.IsNullOrWhiteSpace(v), Message = "Empty" };
        var dialog = new PromptTextDialog(WindowLevel.Normal, MessageType.Info, "Name", "Type a name", "name", "",
            new[] { rule }, Options<string>(v => result = v));
        dialog.Show();
        Dispatcher.UIThread.RunJobs();

        // Empty text fails the rule: the dialog stays open and gives nothing.
        Press(dialog, PhysicalKey.Enter);
        Assert.True(dialog.IsVisible);
        Assert.Null(result);

        dialog.KeyTextInput("Gate 2");
        Press(dialog, PhysicalKey.Enter);
        Assert.Equal("Gate 2", result);
        Assert.False(dialog.IsVisible);
    }

    [AvaloniaFact]
    public void PasswordPromptGivesNothingOnCancel()
    {
        CryptoString result = null;
        var dialog = new PromptPasswordDialog(WindowLevel.Normal, MessageType.Info, "Password", "Device password", "password", null,
            Array.Empty<PromptDialogValidationRule<CryptoString>>(), Options<CryptoString>(v => result = v));
        dialog.Show();
        Dispatcher.UIThread.RunJobs();

        dialog.KeyTextInput("secret");
        Press(dialog, PhysicalKey.Escape);
        Assert.Null(result);
        Assert.False(dialog.IsVisible);

        dialog = new PromptPasswordDialog(WindowLevel.Normal, MessageType.Info, "Password", "Device password", "password", null,
            Array.Empty<PromptDialogValidationRule<CryptoString>>(), Options<CryptoString>(v => result = v));
        dialog.Show();
        Dispatcher.UIThread.RunJobs();
        dialog.KeyTextInput("secret");
        Press(dialog, PhysicalKey.Enter);
        Assert.Equal("secret", result?.ToString());
    }

    [AvaloniaFact]
    public void TimePickerPromptGivesTheSelectedTime()
    {
        TimeSpan? result = null;
        var dialog = new TimePickerDialog(WindowLevel.Normal, MessageType.Info, "Time", "Start at", Array.Empty<PromptDialogValidationRule<TimeSpan>>(),
            Options<TimeSpan>(v => result = v), null, new TimeSpan(10, 30, 0), TimeSpan.Zero);
        dialog.Show();
        Dispatcher.UIThread.RunJobs();

        Press(dialog, PhysicalKey.Enter);
        Assert.Equal(new TimeSpan(10, 30, 0), result);
    }
}
