using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using QuataVik.Services;
using QuataVik.Services.Abstractions;

namespace QuataVik.Views;

/// <summary>The running folder watchers and their state, with start, stop and remove.</summary>
public sealed class WatchersView : UserControl
{
    public WatchersView(IWatcherManager watcherManager)
    {
        DataContext = watcherManager;
        Content = new ScrollViewer
        {
            Content = new ItemsControl
            {
                [!ItemsControl.ItemsSourceProperty] = new Binding(nameof(IWatcherManager.Items)),
                ItemTemplate = new FuncDataTemplate<WatcherItem>((item, _) =>
                {
                    var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Margin = new Avalonia.Thickness(4) };
                    row.Children.Add(new TextBlock { Text = item?.LocalFolder, Width = 360, TextWrapping = Avalonia.Media.TextWrapping.Wrap });
                    row.Children.Add(new TextBlock { [!TextBlock.TextProperty] = new Binding(nameof(WatcherItem.Status)) });
                    row.Children.Add(new Button { Content = "Start", [!Button.CommandProperty] = new Binding(nameof(WatcherItem.StartCommand)) });
                    row.Children.Add(new Button { Content = "Stop", [!Button.CommandProperty] = new Binding(nameof(WatcherItem.StopCommand)) });
                    row.Children.Add(new Button { Content = "Remove", [!Button.CommandProperty] = new Binding(nameof(WatcherItem.RemoveCommand)) });
                    return row;
                }),
            },
        };
    }
}
