using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ZenbeTra.Controls;
using ZenbeTra.Core.Input;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Tests;

public class FishEyeControlTests
{
    [AvaloniaFact]
    public void PressingAPositionSendsItAndTheTemplateChecksTheCurrentOne()
    {
        var sent = new List<object>();
        var control = new FishEyeControl
        {
            IsExpanded = true, IsFisheye = true, IsFisheyeActive = true, FisheyePosition = FisheyePosition.Ceil,
            ChangeFisheyePositionCommand = new Command<object>(sent.Add)
        };
        var window = new Window { Width = 400, Height = 400, Content = control };
        window.Styles.Add(new StyleInclude(new Uri("avares://ZenbeTra.Tests")) { Source = new Uri("avares://ZenbeTra.Controls/src/ZenbeTra/Controls/FishEyeControl.axaml") });
        window.Show();
        Dispatcher.UIThread.RunJobs();

        var buttons = control.GetVisualDescendants().OfType<RadioButton>().ToDictionary(b => b.Name!);
        Assert.True(buttons["FisheyePositionCeil"].IsChecked);
        var wall = buttons["FisheyePositionWall"];
        var at = wall.TranslatePoint(new Point(wall.Bounds.Width / 2, wall.Bounds.Height / 2), window)!.Value;
        window.MouseDown(at, MouseButton.Left);
        window.MouseUp(at, MouseButton.Left);
        Assert.Equal(new object[] { FisheyePosition.Wall }, sent);
        window.Close();
    }
}
