using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using ZenbeTra.CustomWindow;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Dialogs;
using ZenbeTra.Services.Navigation;

namespace ZenbeTra.Tests;

public class DialogServiceTests
{
    /// <summary>
    /// Runs a dialog call over a main window, as the app does: the dialog opens as the top
    /// window's child; act types and presses keys in it; the call's answer comes back.
    /// </summary>
    private static T Run<T>(Func<DialogService, Task<T>> call, Action<Window> act)
    {
        var main = new Window();
        main.Show();
        NavigationViewStack.Current.Add(main);
        try
        {
            var task = call(new DialogService());
            Dispatcher.UIThread.RunJobs();
            var dialog = Assert.Single(main.OwnedWindows);
            act(dialog);
            Dispatcher.UIThread.RunJobs();
            Assert.True(task.IsCompleted);
            Assert.False(dialog.IsVisible);
            return task.Result;
        }
        finally
        {
            NavigationViewStack.Current.Clear();
            main.Close();
        }
    }

    private static void Press(Window window, PhysicalKey key)
    {
        window.KeyPressQwerty(key, RawInputModifiers.None);
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public void PromptTextGivesWhatWasTypedAndRefusesEmptyText()
    {
        var result = Run(s => s.PromptText(WindowLevel.Normal, MessageType.Info, "Name", "Type a name"), dialog =>
        {
            Press(dialog, PhysicalKey.Enter);
            Assert.True(dialog.IsVisible);
            dialog.KeyTextInput("  Gate 2 ");
            Press(dialog, PhysicalKey.Enter);
        });

        Assert.Equal((true, "Gate 2"), result);
    }

    [AvaloniaFact]
    public void PromptPasswordGivesNothingOnCancel()
    {
        var result = Run(s => s.PromptPassword(WindowLevel.Normal, MessageType.Info, "Password", "Device password"), dialog =>
        {
            dialog.KeyTextInput("secret");
            Press(dialog, PhysicalKey.Escape);
        });

        Assert.False(result.Item1);
        Assert.Null(result.Item2);

        var typed = Run(s => s.PromptPassword(WindowLevel.Normal, MessageType.Info, "Password", "Device password"), dialog =>
        {
            dialog.KeyTextInput("secret");
            Press(dialog, PhysicalKey.Enter);
        });
        Assert.True(typed.Item1);
        Assert.Equal("secret", typed.Item2.ToString());
    }

    [AvaloniaFact]
    public void TimePickerGivesTheSelectedTime()
    {
        var result = Run(s => s.OpenTimePicker(WindowLevel.Normal, MessageType.Info, "Time", "Start at", new TimeSpan(10, 30, 0), TimeSpan.Zero),
            dialog => Press(dialog, PhysicalKey.Enter));

        Assert.Equal((true, new TimeSpan(10, 30, 0)), result);
    }

    [AvaloniaFact]
    public void TimePickerRefusesATimeBeforeTheLeastOne()
    {
        var result = Run(s => s.OpenTimePicker(WindowLevel.Normal, MessageType.Info, "Time", "Start at", new TimeSpan(0, 15, 0), new TimeSpan(0, 30, 0)),
            dialog =>
            {
                Press(dialog, PhysicalKey.Enter);
                Assert.True(dialog.IsVisible);
                Press(dialog, PhysicalKey.Escape);
            });

        Assert.Equal((false, new TimeSpan(0, 30, 0)), result);
    }

    [AvaloniaFact]
    public void ConfirmAnswersYesOrNo()
    {
        Assert.True(Run(s => s.Confirm(WindowLevel.Normal, MessageType.Warning, "Remove", "Remove the device?"), d => Press(d, PhysicalKey.Enter)));
        Assert.False(Run(s => s.Confirm(WindowLevel.Normal, MessageType.Warning, "Remove", "Remove the device?"), d => Press(d, PhysicalKey.Escape)));
    }
}
