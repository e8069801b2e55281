using System.Globalization;
using System.Reactive;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using ZenbeTra.Controls.ExportRecording;
using ZenbeTra.Controls.Timeline;

namespace ZenbeTra.Tests;

public class TimelineSliderTests
{
    private static readonly DateTime Start = new(2026, 1, 1, 10, 0, 0);

    private static (Window, TimelineSlider) Show()
    {
        var window = new Window { Width = 600, Height = 100 };
        foreach (var styles in new[] { "Themes/Styles.axaml", "CompiledAvaloniaXaml/TimelineSlider.axaml" })
            window.Styles.Add(new StyleInclude(new Uri("avares://ZenbeTra.Tests")) { Source = new Uri("avares://ZenbeTra.Controls/src/" + styles) });
        var slider = new TimelineSlider { Minimum = 0, Maximum = 600, StartTime = Start };
        window.Content = slider;
        window.Show();
        Dispatcher.UIThread.RunJobs();
        return (window, slider);
    }

    [AvaloniaFact]
    public void DraggingTheThumbSelectsATimeAndRunsTheDragCommands()
    {
        var (window, slider) = Show();
        var calls = new List<string>();
        slider.ThumbDragStartedCommand = ReactiveCommand.Create<object, Unit>(p => { calls.Add($"start {slider.IsThumbDragging}"); return Unit.Default; });
        slider.ThumbDragCompletedCommand = ReactiveCommand.Create<object, Unit>(p => { calls.Add($"done {slider.IsThumbDragging}"); return Unit.Default; });

        var thumb = slider.GetVisualDescendants().OfType<Thumb>().Single();
        var from = thumb.TranslatePoint(new Point(thumb.Bounds.Width / 2, thumb.Bounds.Height / 2), window)!.Value;
        var to = new Point(slider.Bounds.Width / 2, from.Y);
        window.MouseDown(from, MouseButton.Left);
        window.MouseMove(to, RawInputModifiers.LeftMouseButton);
        window.MouseUp(to, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(new[] { "start True", "done False" }, calls);
        Assert.InRange(slider.Value, 250, 350);
        // The thumb stays where it was let go (the track follows the slider's value).
        Assert.InRange(Centre(thumb, slider), 0.4, 0.6);
        var tip = slider.GetVisualDescendants().OfType<TextBlock>().Single(t => t.Name == "Part_TooltipText");
        Assert.Equal(Start.AddSeconds(slider.Value).ToString("HH:mm:ss"), tip.Text);
        window.Close();
    }

    private static double Centre(Thumb thumb, TimelineSlider slider) =>
        thumb.TranslatePoint(new Point(thumb.Bounds.Width / 2, 0), slider)!.Value.X / slider.Bounds.Width;

    [AvaloniaFact]
    public void ThePlayedTimeAndAPressOnTheTrackMoveTheThumbAndTheReleaseSeeks()
    {
        var (window, slider) = Show();
        var seeks = new List<double>();
        slider.IncreaseButtonReleasedCommand = ReactiveCommand.Create<object, Unit>(_ => { seeks.Add(slider.Value); return Unit.Default; });
        var thumb = slider.GetVisualDescendants().OfType<Thumb>().Single();

        slider.Value = 150;
        Dispatcher.UIThread.RunJobs();
        Assert.InRange(Centre(thumb, slider), 0.2, 0.3);

        var at = new Point(slider.Bounds.Width * 3 / 4, thumb.TranslatePoint(new Point(0, thumb.Bounds.Height / 2), window)!.Value.Y);
        window.MouseDown(at, MouseButton.Left);
        window.MouseUp(at, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();

        Assert.InRange(slider.Value, 420, 480);
        Assert.InRange(Centre(thumb, slider), 0.7, 0.8);
        Assert.Equal(new[] { slider.Value }, seeks);
        window.Close();
    }

    [AvaloniaFact]
    public void HoveringShowsTheTimeUnderThePointer()
    {
        var (window, slider) = Show();
        window.MouseMove(new Point(slider.Bounds.Width / 4, 30));
        Dispatcher.UIThread.RunJobs();

        var tip = slider.GetVisualDescendants().OfType<Border>().Single(b => b.Name == "Part_Tooltip");
        Assert.Equal("10:02:30", ((TextBlock)tip.Child!).Text);
        Assert.Equal(1, tip.Opacity);
        window.Close();
    }
}

public class ExportRecordingControlTests
{
    private static readonly DateTime Start = new(2026, 1, 1, 10, 0, 0);

    private static ExportRecordingControl Range() => new() { StartTime = Start, Minimum = 0, Maximum = 600 };

    [AvaloniaFact]
    public void SliderValuesWriteThePeriodAsText()
    {
        var export = Range();
        export.LowerSelectedValue = 30;
        export.UpperSelectedValue = 90;

        Assert.Equal("01/01/2026 10:00:30", export.StartTimeToString);
        Assert.Equal("01/01/2026 10:01:30", export.EndTimeToString);
        Assert.True(export.IsValidationStartTimeToString);
        Assert.True(export.IsValidationEndTimeToString);
    }

    [AvaloniaFact]
    public void TypedTimesMoveTheRangeAndAreKeptInsideTheRecording()
    {
        var export = Range();
        export.EndTimeToString = "01/01/2026 10:05:00";
        Assert.Equal(300, export.UpperSelectedValue);

        export.EndTimeToString = "01/01/2026 10:20:00";
        Assert.Equal(600, export.UpperSelectedValue);
        Assert.Equal("01/01/2026 10:10:00", export.EndTimeToString);

        export.StartTimeToString = "01/01/2026 10:10:00";
        Assert.Equal(0, export.LowerSelectedValue);
        Assert.Equal("01/01/2026 10:00:00", export.StartTimeToString);
    }

    [AvaloniaFact]
    public void TypedTimesAreReadDayFirstWhateverTheCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
        try
        {
            var export = new ExportRecordingControl { StartTime = new DateTime(2026, 1, 13, 10, 0, 0), Minimum = 0, Maximum = 600 };
            export.EndTimeToString = "13/01/2026 10:05:00";

            Assert.True(export.IsValidationEndTimeToString);
            Assert.Equal(300, export.UpperSelectedValue);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [AvaloniaFact]
    public void TextThatIsNoTimeIsMarkedInvalidAndLeavesTheRange()
    {
        var export = Range();
        export.UpperSelectedValue = 90;
        export.EndTimeToString = "10:01";

        Assert.False(export.IsValidationEndTimeToString);
        Assert.Equal(90, export.UpperSelectedValue);
    }

    [AvaloniaFact]
    public void APressOnTheTrackMovesTheNearerEndAndADragOfTheRangeMovesBoth()
    {
        var window = new Window { Width = 800, Height = 200 };
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        foreach (var styles in new[] { "ZenbeTra/Controls/ExportRecording/ExportRecordingControl.axaml", "ZenbeTra/ZenbeTra.Controls/ExportRecording/ExportPartRecordingSlider.axaml" })
            window.Styles.Add(new StyleInclude(new Uri("avares://ZenbeTra.Tests")) { Source = new Uri("avares://ZenbeTra.Controls/src/" + styles) });
        var export = new ExportRecordingControl { StartTime = Start, Minimum = 0, Maximum = 3600, Zoom = 0, LowerSelectedValue = 600, UpperSelectedValue = 1200 };
        window.Content = export;
        window.Show();
        Dispatcher.UIThread.RunJobs();

        // The track is 600 wide for the hour: 6 s a pixel; the range (10 to 20 minutes) covers 100 to 200.
        var track = export.GetVisualDescendants().OfType<RepeatButton>().Single(b => b.Name == "PART_BackgroundButton");
        var range = export.GetVisualDescendants().OfType<RepeatButton>().Single(b => b.Name == "PART_ForegroundButton");
        Assert.Equal((100d, 100d), (range.TranslatePoint(default, track)!.Value.X, range.Bounds.Width));
        Point At(double x) => track.TranslatePoint(new Point(x, track.Bounds.Height / 2), window)!.Value;
        window.MouseDown(At(450), MouseButton.Left);
        window.MouseUp(At(450), MouseButton.Left);
        Assert.Equal("01/01/2026 10:45:00", export.EndTimeToString);

        window.MouseDown(At(150), MouseButton.Left);
        window.MouseMove(At(200), RawInputModifiers.LeftMouseButton);
        window.MouseUp(At(200), MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(("01/01/2026 10:15:00", "01/01/2026 10:50:00"), (export.StartTimeToString, export.EndTimeToString));
        Assert.Equal((150d, 350d), (range.TranslatePoint(default, track)!.Value.X, range.Bounds.Width));
        window.Close();
    }

    [AvaloniaFact]
    public void ZoomLevelsSetTheSliderWidth()
    {
        var export = Range();
        export.Zoom = 3;
        Assert.Equal(900, export.SliderWidth);
        Assert.True(export.IsZoom);

        export.Zoom = 9;
        Assert.Equal(900, export.SliderWidth);
        export.Zoom = 0;
        Assert.False(export.IsZoom);
        Assert.Equal(600, export.SliderWidth);
    }
}
