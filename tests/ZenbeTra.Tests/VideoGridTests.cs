using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ZenbeTra.Controls;
using ZenbeTra.Localization;
using ZenbeTra.Models.Enums;
using ZenbeTraViewer;

namespace ZenbeTra.Tests;

public class VideoGridTests : AppDataTest
{
    private static async Task<ViewerWindow> OpenViewer()
    {
        var window = new ViewerWindow();
        window.Show();
        await window.Started;
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    private static Point Centre(Visual visual, Visual window) =>
        visual.TranslatePoint(new Point(visual.Bounds.Width / 2, visual.Bounds.Height / 2), window)!.Value;

    [AvaloniaFact]
    public async Task DraggingOverATileUnderPtzMovesTheCameraAndLettingGoStopsIt()
    {
        var window = await OpenViewer();
        var at = Centre(window.Tiles[0], window);
        // PTZ on from the tile's menu (its toolbar shows on hover only with the "Always" setting).
        var overlay = window.Grid.Overlay.GetVisualDescendants().OfType<OverlayItem>().Single(o => o.Index == 0);
        overlay.Child!.ContextMenu!.Items.OfType<MenuItem>().Single(m => Equals(m.Header, Localizer.Instance["Tooltip.PTZ"])).Command!.Execute(null);
        Assert.True(window.Tiles[0].CurrentVisualization.IsPTZActive);

        var to = at + new Point(window.Tiles[0].Bounds.Width / 3, 0);
        window.MouseMove(at);
        window.MouseDown(at, MouseButton.Left);
        window.MouseMove(to);
        window.MouseUp(to, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();

        var right = ((int)PTZCommand.RIGHTMOVE).ToString();
        Assert.Equal(new[] { "False", "True" }, window.Camera.Commands.Select(c => c.Split(' ')).Where(c => c[1] == right).Select(c => c[^1]));
        window.Close();
    }

    [AvaloniaFact]
    public async Task TappingATileSelectsItAndANewLayoutGivesItsTiles()
    {
        var window = await OpenViewer();
        var at = Centre(window.Tiles[3], window);
        window.MouseDown(at, MouseButton.Left);
        window.MouseUp(at, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(3, window.Grid.SelectedIndex);
        Assert.True(window.Tiles[3].IsSelected);

        window.Grid.SetLayout(VideoLayout.Grid3X3, ViewType.Live);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(9, window.Grid.Items.Children.OfType<VideoGridItem>().Count());
        Assert.Equal(9, window.Grid.Overlay.GetVisualDescendants().OfType<OverlayItem>().Count(o => o.IsVisible));

        // Eight by two: eight columns over two rows, the last tile at row 1, column 7.
        window.Grid.SetLayout(VideoLayout.Grid8X2, ViewType.Live);
        Dispatcher.UIThread.RunJobs();
        var last = window.Grid.Items.Children.OfType<VideoGridItem>().Single(t => t.Index == 15);
        Assert.Equal((8, 2), (window.Grid.ColumnDefinitions.Count, window.Grid.RowDefinitions.Count));
        Assert.Equal((1, 7), (Grid.GetRow(last), Grid.GetColumn(last)));
        Assert.Equal(16, window.Grid.Overlay.GetVisualDescendants().OfType<OverlayItem>().Count(o => o.IsVisible));
        window.Close();
    }

    [AvaloniaFact]
    public async Task TheNativeRatioSizesTheVideoToTheRatioTheStreamReported()
    {
        var window = await OpenViewer();
        var tile = window.Tiles[0];
        tile.CurrentVisualization.NativeAspectRatio = 2.0;
        tile.AspectRatio = AspectRatio.Native;
        Dispatcher.UIThread.RunJobs();
        var video = tile.Children.OfType<Grid>().First();
        Assert.Equal(2.0, video.ColumnDefinitions[1].Width.Value / video.RowDefinitions[1].Height.Value, 3);
        window.Close();
    }
}
