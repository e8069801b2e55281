using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ZenbeTra.CustomWindow;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Dialogs;
using ZenbeTra.Services.Navigation;

namespace ZenbeTra.Tests;

public class TimePickerTemplateTests
{
    [AvaloniaFact]
    public void TheArrowKeysInTheTemplatesFieldsChangeThePromptedTime()
    {
        var styles = new StyleInclude(new Uri("avares://ZenbeTra.Tests"))
        {
            Source = new Uri("avares://ZenbeTra.Controls/src/ZenbeTra/Controls/TimeSelectors/CustomTimePicker.axaml")
        };
        Application.Current!.Styles.Add(styles);
        var main = new Window();
        main.Show();
        NavigationViewStack.Current.Add(main);
        try
        {
            var task = new DialogService().OpenTimePicker(WindowLevel.Normal, MessageType.Info, "Time", "Start at", new TimeSpan(10, 30, 0), TimeSpan.Zero);
            Dispatcher.UIThread.RunJobs();
            var dialog = Assert.Single(main.OwnedWindows);
            var fields = dialog.GetVisualDescendants().OfType<TextBox>().ToDictionary(t => t.Name!);
            Assert.Equal(new[] { "10", "30", "00" }, new[] { "Part_Hours", "Part_Minutes", "Part_Seconds" }.Select(n => fields[n].Text));

            fields["Part_Hours"].Focus();
            dialog.KeyPressQwerty(PhysicalKey.ArrowUp, RawInputModifiers.None);
            dialog.KeyReleaseQwerty(PhysicalKey.ArrowUp, RawInputModifiers.None);
            fields["Part_Minutes"].Focus();
            dialog.KeyPressQwerty(PhysicalKey.ArrowDown, RawInputModifiers.None);
            dialog.KeyReleaseQwerty(PhysicalKey.ArrowDown, RawInputModifiers.None);
            dialog.KeyPressQwerty(PhysicalKey.Enter, RawInputModifiers.None);
            Dispatcher.UIThread.RunJobs();

            Assert.Equal((true, new TimeSpan(11, 29, 0)), task.Result);
        }
        finally
        {
            NavigationViewStack.Current.Clear();
            main.Close();
            Application.Current.Styles.Remove(styles);
        }
    }
}
