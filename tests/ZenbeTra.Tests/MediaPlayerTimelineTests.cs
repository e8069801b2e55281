using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ZenbeTra.Controls.MediaPlayer;
using ZenbeTra.Models;
using ZenbeTraViewer;

namespace ZenbeTra.Tests;

public class MediaPlayerTimelineTests : AppDataTest
{
    [AvaloniaFact]
    public async Task AFilesTrackSpansItsRecordingAndFollowsThePlayback()
    {
        var viewer = new ViewerWindow();
        viewer.Show();
        await viewer.Started;
        var tile = viewer.Tiles[1];
        var timeline = new MediaPlayerTimelineControl
        {
            FilesInformation = new() { new FileInformation { Name = "Yard", SDKPort = tile.CurrentConnection.SDKPort, Duration = 3600 } }
        };
        var window = new Window { Width = 800, Height = 200, Content = timeline };
        window.Styles.Add(new StyleInclude(new Uri("avares://ZenbeTra.Tests")) { Source = new Uri("avares://ZenbeTra.Controls/src/ZenbeTra/Controls/MediaPlayer/MediaPlayerTimelineControl.axaml") });
        window.Show();
        Dispatcher.UIThread.RunJobs();

        Assert.Contains(window.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "Yard");
        var track = window.GetVisualDescendants().OfType<MediaPlayerSliderControl>().Single();
        Assert.Equal(3600, track.Maximum);
        tile.CurrentRecord.CurrentPosition = 90.4;
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(90, track.Value);
        Assert.Equal("00:01:30", track.GetVisualDescendants().OfType<TextBlock>().Single(t => t.Name == "Part_TextBlock").Text);
        window.Close();
        viewer.Close();
    }
}
