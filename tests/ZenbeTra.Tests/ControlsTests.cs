using System.Reactive;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using ZenbeTra.Controls;
using ZenbeTra.Controls.Buttons;
using ZenbeTra.Controls.RadioButtons;
using ZenbeTra.Controls.ToggleButtons;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Tests;

public class PTZControlTests
{
    private static (Window, PTZControl) Show()
    {
        var window = new Window { Width = 400, Height = 400 };
        window.Styles.Add(new StyleInclude(new Uri("avares://ZenbeTra.Tests"))
        {
            Source = new Uri("avares://ZenbeTra.Controls/src/Control/PTZControl.axaml")
        });
        var ptz = new PTZControl { IsExpanded = true };
        window.Content = ptz;
        window.Show();
        Dispatcher.UIThread.RunJobs();
        return (window, ptz);
    }

    private static Point CenterOf(Window window, Control control) =>
        control.TranslatePoint(new Point(control.Bounds.Width / 2, control.Bounds.Height / 2), window)!.Value;

    [AvaloniaFact]
    public void PressingAnArrowStartsItsCommandAndReleasingStopsIt()
    {
        var (window, ptz) = Show();
        var started = new List<PTZCommand>();
        ptz.StartPtzCommand = ReactiveCommand.Create<PTZCommand, Unit>(c => { started.Add(c); return Unit.Default; });
        Dispatcher.UIThread.RunJobs();

        var up = ptz.GetVisualDescendants().OfType<CustomButton>().Single(b => b.Name == "Up");
        var at = CenterOf(window, up);
        window.MouseDown(at, MouseButton.Left);
        window.MouseUp(at, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(new[] { PTZCommand.Up }, started);
        Assert.True(ptz.IsEnabled);
        window.Close();
    }

    [AvaloniaFact]
    public void ReleasingResetDisablesThePanelUntilAPngIconComes()
    {
        var (window, ptz) = Show();
        ptz.StartPtzCommand = ReactiveCommand.Create<PTZCommand, Unit>(_ => Unit.Default);

        ((System.Windows.Input.ICommand)ptz.StopPtzCommand).Execute(PTZCommand.Up);
        Dispatcher.UIThread.RunJobs();
        Assert.True(ptz.IsEnabled);

        ((System.Windows.Input.ICommand)ptz.StopPtzCommand).Execute(PTZCommand.Reset);
        Dispatcher.UIThread.RunJobs();
        Assert.False(ptz.IsEnabled);

        ptz.PTZButtonIcon = new Uri("avares://ZenbeTra.Controls/Resources/PTZControl/PTZ.png");
        Assert.True(ptz.IsEnabled);
        window.Close();
    }

    [AvaloniaFact]
    public void AStopCommandSetBeforeTheStartCommandStillStopsTheMove()
    {
        var (window, ptz) = Show();
        var stopped = new List<PTZCommand>();
        ptz.StopPtzCommand = ReactiveCommand.Create<PTZCommand, Unit>(c => { stopped.Add(c); return Unit.Default; });
        ptz.StartPtzCommand = ReactiveCommand.Create<PTZCommand, Unit>(_ => Unit.Default);

        ((System.Windows.Input.ICommand)ptz.StopPtzCommand).Execute(PTZCommand.Up);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(new[] { PTZCommand.Up }, stopped);
        window.Close();
    }
}

public class DelayedButtonTests
{
    private static void Click(Window window, Control button)
    {
        window.Content = button;
        window.Show();
        Dispatcher.UIThread.RunJobs();
        var at = button.TranslatePoint(new Point(button.Bounds.Width / 2, button.Bounds.Height / 2), window)!.Value;
        window.MouseDown(at, MouseButton.Left);
        window.MouseUp(at, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public void AClickChecksTheRadioButtonAndLocksItForItsDelay()
    {
        var window = new Window { Width = 200, Height = 200 };
        var radio = new CustomRadioButton { Content = "Wall", Width = 100, Height = 40 };
        Click(window, radio);

        Assert.True(radio.IsChecked);
        Assert.False(radio.IsEnabled);
        window.Close();
    }

    [AvaloniaFact]
    public void AClickTogglesTheToggleButtonWithADelay()
    {
        var window = new Window { Width = 200, Height = 200 };
        var toggle = new CustomToggleButton { Content = "Motion", Delay = 500, Width = 100, Height = 40 };
        Click(window, toggle);

        Assert.True(toggle.IsChecked);
        window.Close();
    }
}

public class LiveVideoCustomGridControlTests
{
    [AvaloniaFact]
    public void WhenTheSectionsOverflowOnlyTheLastExpandedOneStaysOpen()
    {
        var scope = new NameScope();
        var noise = new NoiseReductionControl { Name = "Part_NoiseReductionControl", IsExpanded = true };
        var fishEye = new FishEyeControl { Name = "Part_FishEyeControl", IsExpanded = true };
        var device = new Expander { Name = "Part_DeviceExpander", MinHeight = 1000, IsExpanded = true };
        var favorite = new Expander { Name = "Part_FavoriteExpander", IsExpanded = true };
        var layout = new Expander { Name = "Part_ExpandedLayout", IsExpanded = true };
        var ptz = new PTZControl { Name = "Part_ExpanderPTZ" };
        var grid = new LiveVideoCustomGridControl { Height = 300, LastExpanderType = ExpanderType.PTZ };
        foreach (var c in new Control[] { noise, fishEye, device, favorite, layout, ptz })
        {
            grid.Children.Add(c);
            scope.Register(c.Name!, c);
        }
        NameScope.SetNameScope(grid, scope);
        var window = new Window { Width = 300, Height = 300, Content = grid };
        window.Show();
        Dispatcher.UIThread.RunJobs();
        grid.Height = 280;
        Dispatcher.UIThread.RunJobs();

        Assert.True(ptz.IsExpanded);
        Assert.False(noise.IsExpanded);
        Assert.False(fishEye.IsExpanded);
        Assert.False(device.IsExpanded || favorite.IsExpanded || layout.IsExpanded);
        window.Close();
    }
}

public class ToastOverlayTests
{
    [AvaloniaFact]
    public void AToastShowsItsMessageAndSecondLine()
    {
        var overlay = new ToastOverlay();
        overlay.Show(new ZenbeTra.Models.Toast { Message = "Door offline", SecondaryMessage = "Reconnecting", DisplayTime = TimeSpan.FromSeconds(5) });
        Dispatcher.UIThread.RunJobs();

        var text = Assert.IsType<TextBlock>(Assert.IsType<Border>(Assert.Single(overlay.Children)).Child);
        Assert.Equal("Door offline\nReconnecting", text.Text);
    }
}
