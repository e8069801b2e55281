using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using QuataVik.ViewModels;

namespace QuataVik.Views;

/// <summary>
/// The S3 browser: the commands of <see cref="S3BrowserViewModel"/> in a tool bar, the bucket tree
/// and the status of the selected item.
/// </summary>
public sealed class S3BrowserView : UserControl
{
    public S3BrowserView(S3BrowserViewModel viewModel)
        : this()
    {
        DataContext = viewModel;
    }

    public S3BrowserView()
    {
        var toolbar = new WrapPanel { Orientation = Orientation.Horizontal, Margin = new Avalonia.Thickness(0, 0, 0, 8) };
        foreach (var (label, command) in new[]
                 {
                     ("Connect", nameof(S3BrowserViewModel.ConnectCommand)),
                     ("List", nameof(S3BrowserViewModel.ListRootCommand)),
                     ("Upload", nameof(S3BrowserViewModel.UploadCommand)),
                     ("Download", nameof(S3BrowserViewModel.DownloadCommand)),
                     ("Mirror to local", nameof(S3BrowserViewModel.MirrorToLocalCommand)),
                     ("Mirror from local", nameof(S3BrowserViewModel.MirrorFromLocalCommand)),
                     ("Watch local", nameof(S3BrowserViewModel.WatchFromLocalCommand)),
                     ("Cancel", nameof(S3BrowserViewModel.CancelCommand)),
                 })
        {
            toolbar.Children.Add(new Button { Content = label, Margin = new Avalonia.Thickness(0, 0, 4, 4), [!Button.CommandProperty] = new Binding(command) });
        }

        var tree = new TreeView
        {
            [!ItemsControl.ItemsSourceProperty] = new Binding(nameof(S3BrowserViewModel.RootNodes)),
            [!TreeView.SelectedItemProperty] = new Binding(nameof(S3BrowserViewModel.SelectedNode)) { Mode = BindingMode.TwoWay },
            ItemTemplate = new FuncTreeDataTemplate<S3NodeViewModel>((node, _) => new TextBlock { Text = node?.ToString() }, node => node.Children),
        };
        tree.ContainerPrepared += (_, e) =>
        {
            if (e.Container is TreeViewItem item)
            {
                item[!TreeViewItem.IsExpandedProperty] = new Binding(nameof(S3NodeViewModel.IsExpanded)) { Mode = BindingMode.TwoWay };
            }
        };

        var status = new StackPanel { Spacing = 2, Margin = new Avalonia.Thickness(0, 8, 0, 0) };
        foreach (var property in new[]
                 {
                     nameof(S3BrowserViewModel.StatusText),
                     nameof(S3BrowserViewModel.ProgressText),
                     nameof(S3BrowserViewModel.SelectedItemStatus),
                 })
        {
            status.Children.Add(new TextBlock { TextWrapping = Avalonia.Media.TextWrapping.Wrap, [!TextBlock.TextProperty] = new Binding(property) });
        }

        var root = new DockPanel { Margin = new Avalonia.Thickness(8) };
        DockPanel.SetDock(toolbar, Dock.Top);
        DockPanel.SetDock(status, Dock.Bottom);
        root.Children.Add(toolbar);
        root.Children.Add(status);
        root.Children.Add(tree);
        Content = root;
    }
}

/// <summary>The S3 browser in a window of its own.</summary>
public sealed class S3BrowserWindow : Window
{
    public S3BrowserWindow(S3BrowserViewModel viewModel)
        : this()
    {
        DataContext = viewModel;
    }

    public S3BrowserWindow()
    {
        Title = "S3";
        Width = 900;
        Height = 600;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Content = new S3BrowserView();
    }
}
