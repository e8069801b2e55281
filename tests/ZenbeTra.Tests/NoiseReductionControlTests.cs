using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ZenbeTra.Controls;
using ZenbeTra.Controls.Sliders;
using ZenbeTra.Core.Input;

namespace ZenbeTra.Tests;

public class NoiseReductionControlTests
{
    [AvaloniaFact]
    public void TheToggleTurnsNoiseReductionOnThroughTheCommandAndTheTicksNumberTheFiveLevels()
    {
        var sent = new List<object>();
        var control = new NoiseReductionControl { IsExpanded = true, ChangeNoiseReductionCommand = new Command<object>(sent.Add) };
        var window = new Window { Width = 300, Height = 200, Content = control };
        window.Styles.Add(new StyleInclude(new Uri("avares://ZenbeTra.Tests")) { Source = new Uri("avares://ZenbeTra.Controls/src/ZenbeTra/Controls/NoiseReductionControl.axaml") });
        window.Show();
        Dispatcher.UIThread.RunJobs();

        var toggle = control.GetVisualDescendants().OfType<ToggleButton>().Single(t => t.Name == "Part_ToggleButton");
        var at = toggle.TranslatePoint(new Point(toggle.Bounds.Width / 2, toggle.Bounds.Height / 2), window)!.Value;
        window.MouseDown(at, MouseButton.Left);
        window.MouseUp(at, MouseButton.Left);

        Assert.True(control.IsNoiseReduction);
        Assert.Equal(new object[] { true }, sent);
        Assert.Equal(new[] { "1", "2", "3", "4", "5" }, control.GetVisualDescendants().OfType<CustomTickBarControl>().Single().Labels());
        window.Close();
    }
}
