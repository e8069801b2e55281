using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Dahua.PlaySDK;
using ZenbeTra.Controls;
using ZenbeTra.Controls.Buttons;
using ZenbeTra.Localization;
using ZenbeTra.Models.Enums;
using ZenbeTraViewer;

namespace ZenbeTra.Tests;

public class ViewerExampleTests : AppDataTest
{
    /// <summary>The example's window with the libraries' styles it shows, started.</summary>
    private static async Task<ViewerWindow> Open(params string[] styles)
    {
        var window = new ViewerWindow();
        foreach (var style in styles.Prepend("Themes/Styles.axaml").Prepend("Control/PTZControl.axaml"))
            window.Styles.Add(new StyleInclude(new Uri("avares://ZenbeTra.Tests")) { Source = new Uri("avares://ZenbeTra.Controls/src/" + style) });
        window.Show();
        await window.Started;
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    [AvaloniaFact]
    public async Task PtzPadReachesTheCameraThroughTheDeviceService()
    {
        var window = await Open("CompiledAvaloniaXaml/TimelineSlider.axaml");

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

    [AvaloniaFact]
    public async Task TheIvsPanelTurnsTheLiveTilesMotionLayerOnInThePlayer()
    {
        var window = await Open("ZenbeTra/Controls/IVSControl.axaml");

        var motion = window.Ivs.GetVisualDescendants().OfType<ZenbeTra.Controls.ToggleButtons.CustomToggleButton>().ElementAt(1);
        var at = motion.TranslatePoint(new Point(motion.Bounds.Width / 2, motion.Bounds.Height / 2), window)!.Value;
        window.MouseDown(at, MouseButton.Left);
        window.MouseUp(at, MouseButton.Left);
        Assert.True(window.Tiles[0].CurrentVisualization.IsIVSMotionDetectionEnable);
        var player = PlaySDKNative.Ports[window.Tiles[0].CurrentConnection.SDKPort];
        for (var i = 0; i < 50 && !player.Ivs.GetValueOrDefault(1); i++)
        {
            await Task.Delay(50);
            Dispatcher.UIThread.RunJobs();
        }
        Assert.True(player.Ivs[1]);
        Assert.False(player.Ivs[2]);
        window.Close();
    }

    private static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 100 && !done(); i++)
        {
            await Task.Delay(50);
            Dispatcher.UIThread.RunJobs();
        }
    }

    [AvaloniaFact]
    public async Task TheTimelineFollowsThePlaybackFromTheStartOfItsRecording()
    {
        var window = await Open("CompiledAvaloniaXaml/TimelineSlider.axaml");

        var played = window.Devices.GetPlayedTimeDateTime(window.Tiles[1].CurrentConnection.SDKPort);
        Assert.InRange(played!.Value, ViewerWindow.RecordStart, ViewerWindow.RecordStart.AddSeconds(5));
        await Until(() => window.Timeline.Value >= 1);
        Assert.InRange(window.Timeline.Value, 1, 10);
        window.Close();
    }

    [AvaloniaFact]
    public async Task AfterASeekThePlaybackTilePlaysAgainAndItsPictureCanBeTaken()
    {
        var window = await Open("CompiledAvaloniaXaml/TimelineSlider.axaml");
        var tile = window.Tiles[1];

        window.Timeline.Value = 1800;
        window.Timeline.ThumbDragCompletedCommand!.Execute(null);
        await Until(() => tile.CurrentRecord?.IsPlaying == true);
        Assert.Equal(ComponentStatus.Updating, tile.CurrentVisualization.Status);
        var overlay = window.Grid.Overlay.GetVisualDescendants().OfType<OverlayItem>().Single(o => o.Index == 1);
        Assert.True(overlay.Child!.ContextMenu!.Items.OfType<MenuItem>().Single(m => Equals(m.Header, Localizer.Instance["MenuPicture"])).IsEffectivelyEnabled);
        Assert.InRange(window.Devices.GetPlayedTimeDateTime(tile.CurrentConnection.SDKPort)!.Value, ViewerWindow.RecordStart.AddSeconds(1800),
            ViewerWindow.RecordStart.AddSeconds(1810));
        // The played time counts from the record's start, as the tile reads it.
        Assert.InRange(window.Devices.GetPlayedTime(tile.CurrentConnection.SDKPort), 1_800_000u, 1_810_000u);
        window.Close();
    }

    [AvaloniaFact]
    public async Task AfterASeekTheRecordsTimeIsTheSeekTimePlusWhatHasPlayed()
    {
        var window = await Open("CompiledAvaloniaXaml/TimelineSlider.axaml");
        var tile = window.Tiles[1];
        var seek = ViewerWindow.RecordStart.AddSeconds(909);

        window.Timeline.Value = 909;
        window.Timeline.ThumbDragCompletedCommand!.Execute(null);
        await Until(() => window.Devices.GetPlayedTimeDateTime(tile.CurrentConnection.SDKPort) >= seek && tile.CurrentRecord?.IsPlaying == true);
        // The time the tile's back 10 s and forward 30 s start from.
        Assert.InRange(tile.CurrentRecord.CurrentTime, seek, seek.AddSeconds(5));
        await Until(() => window.Timeline.Value >= 911);
        Assert.InRange(window.Timeline.Value, 911, 920);
        window.Close();
    }
}
