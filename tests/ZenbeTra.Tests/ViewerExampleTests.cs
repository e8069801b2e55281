using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Dahua.PlaySDK;
using ZenbeTra.Controls.Buttons;
using ZenbeTra.Models.Enums;
using ZenbeTraViewer;

namespace ZenbeTra.Tests;

public class ViewerExampleTests : AppDataTest
{
    [AvaloniaFact]
    public async Task PtzPadReachesTheCameraThroughTheDeviceService()
    {
        var window = new ViewerWindow();
        foreach (var styles in new[] { "Themes/Styles.axaml", "Control/PTZControl.axaml", "CompiledAvaloniaXaml/TimelineSlider.axaml" })
            window.Styles.Add(new StyleInclude(new Uri("avares://ZenbeTra.Tests")) { Source = new Uri("avares://ZenbeTra.Controls/src/" + styles) });
        window.Show();
        await window.Started;
        Dispatcher.UIThread.RunJobs();

        var leftButton = window.Ptz.GetVisualDescendants().OfType<CustomButton>().Single(b => b.Name == "Left");
        var at = leftButton.TranslatePoint(new Point(leftButton.Bounds.Width / 2, leftButton.Bounds.Height / 2), window)!.Value;
        window.MouseDown(at, MouseButton.Left);
        window.MouseUp(at, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
        var left = ((int)PTZCommand.Left).ToString();
        Assert.Equal(new[] { "False", "True" }, window.Camera.Commands.Select(c => c.Split(' ')).Where(c => c[1] == left).Select(c => c[^1]));

        var port = window.Tiles[1].CurrentConnection.SDKPort;
        Assert.True(PlaySDKNative.Ports[port].Playing);
        window.Close();
    }
}
