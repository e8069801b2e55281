using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using System.Reflection;
using ZenbeTra.Controls;
using ZenbeTra.Controls.Drawing;
using ZenbeTra.Controls.Interfaces;
using ZenbeTra.Controls.Lists;
using ZenbeTra.Core.Input;
using ZenbeTra.Models;
using ZenbeTraViewer;

namespace ZenbeTra.Tests;

public class ListMediaPlayerFilesControlTests
{
    public class FilesViewModel { public Command<object> RemoveFile { get; set; } }

    [AvaloniaFact]
    public void ListsTheFilesGivenAndClickingSelectsOneDoubleTappingOpensItOrSendsItToRemoveFile()
    {
        var files = new List<object>
        {
            new FileInformation { Name = "door.dav", FullName = "/tmp/door.dav", IsValid = true, Duration = 75, Length = 2048 },
            new FileInformation { Name = "yard.dav", FullName = "/tmp/yard.dav", IsValid = true, Duration = 30, Length = 1024 },
        };
        var removed = new List<object>();
        var control = new ListMediaPlayerFilesControl { IsExpanded = true, ItemsSource = files, DataContext = new FilesViewModel { RemoveFile = new Command<object>(removed.Add) } };
        var window = new Window { Width = 400, Height = 400, Content = control };
        window.Styles.Add(new StyleInclude(new Uri("avares://ZenbeTra.Tests")) { Source = new Uri("avares://ZenbeTra.Controls/src/ZenbeTra/Controls/Lists/ListMediaPlayerFilesControl.xaml") });
        window.Show();
        Dispatcher.UIThread.RunJobs();

        var texts = control.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text).ToList();
        Assert.Contains("door.dav", texts);
        Assert.Contains("yard.dav", texts);
        Assert.Contains("00:01:15", control.GetVisualDescendants().OfType<Label>().Where(l => l.IsEffectivelyVisible).Select(l => l.Content));

        void Click(Visual v)
        {
            var at = v.TranslatePoint(new Point(v.Bounds.Width / 2, v.Bounds.Height / 2), window)!.Value;
            window.MouseDown(at, MouseButton.Left);
            window.MouseUp(at, MouseButton.Left);
            Dispatcher.UIThread.RunJobs();
        }
        var opened = new List<object>();
        control.DoubleTappedCommand = new Command<object>(opened.Add);
        Click(control.GetVisualDescendants().OfType<TextBlock>().First(t => t.Text == "yard.dav"));
        Assert.Equal(1, control.SelectedIndex);
        Assert.Empty(opened);
        // A second click at once is a double tap: the selected file is opened.
        Click(control.GetVisualDescendants().OfType<TextBlock>().First(t => t.Text == "yard.dav"));
        Assert.Equal(new[] { files[1] }, opened);
        Click(control.GetVisualDescendants().OfType<Button>().First(b => b.Name == "Remove"));
        Assert.Equal(new[] { files[0] }, removed);
        window.Close();
    }
}

public class VideoGridDropTests : AppDataTest
{
    // Records the grid handler's calls (its 32 members) with their arguments.
    public class RecordingHandler : DispatchProxy
    {
        public List<object[]> Calls { get; } = new();
        protected override object? Invoke(MethodInfo? method, object?[]? args) { Calls.Add(args!.Prepend(method!.Name).ToArray()); return null; }
    }

    [AvaloniaFact]
    public async Task DroppingATileOnAnotherGivesTheHandlerTheTargetIndexAndTheDraggedTile()
    {
        var window = new ViewerWindow();
        window.Show();
        await window.Started;
        Dispatcher.UIThread.RunJobs();
        var handler = DispatchProxy.Create<IGridHandler, RecordingHandler>();
        window.Grid.Handler = handler;

        // What a tile's DragPanel drags: its own tile under DragPanel.DataFormat.
        var data = new DataObject();
        data.Set(DragPanel.DataFormat, window.Tiles[0]);
        var tile = window.Tiles[3];
        var at = tile.TranslatePoint(new Point(tile.Bounds.Width / 2, tile.Bounds.Height / 2), window)!.Value;
        window.DragDrop(at, RawDragEventType.DragEnter, data, DragDropEffects.Move, RawInputModifiers.None);
        window.DragDrop(at, RawDragEventType.Drop, data, DragDropEffects.Move, RawInputModifiers.None);
        Dispatcher.UIThread.RunJobs();

        var dropped = Assert.Single(((RecordingHandler)handler).Calls, c => (string)c[0] == nameof(IGridHandler.OnItemDropped));
        Assert.Equal(new object[] { nameof(IGridHandler.OnItemDropped), 3, window.Tiles[0] }, dropped);
        window.Close();
    }
}
