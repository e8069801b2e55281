using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.VisualTree;
using QuataVik.Services.Abstractions;

namespace QuataVik.Views;

/// <summary>
/// The daemon's test functions: what the app knows of itself, and the tool windows (watchers,
/// pairing rules, S3 setup, external data profile).
/// </summary>
public sealed class TestFunctionsView : UserControl
{
    private readonly IViewFactory _viewFactory;

    public TestFunctionsView(IViewFactory viewFactory, IAppDiagnostics diagnostics)
    {
        _viewFactory = viewFactory;
        var panel = new StackPanel { Margin = new Avalonia.Thickness(12), Spacing = 8 };
        panel.Children.Add(new TextBlock { Text = "Testovací Funkce", FontSize = 16 });
        panel.Children.Add(new TextBlock { Text = diagnostics.Collect().ToString(), TextWrapping = Avalonia.Media.TextWrapping.Wrap });
        var buttons = new WrapPanel { Orientation = Orientation.Horizontal };
        AddWindowButton<WatchersWindow>(buttons, "Watchers");
        AddWindowButton<PairingRulesWindow>(buttons, "Pairing rules");
        AddWindowButton<S3SetupWizardWindow>(buttons, "S3 setup");
        AddWindowButton<ExternalDataProfileWindow>(buttons, "External data profile");
        var back = new Button { Content = "Back", Margin = new Avalonia.Thickness(0, 0, 4, 4) };
        back.Click += (_, _) => this.FindAncestorOfType<DaemonContentHost>()?.ShowHome();
        buttons.Children.Add(back);
        panel.Children.Add(buttons);
        Content = new ScrollViewer { Content = panel };
    }

    private void AddWindowButton<TWindow>(Panel buttons, string label) where TWindow : Window
    {
        var button = new Button { Content = label, Margin = new Avalonia.Thickness(0, 0, 4, 4) };
        button.Click += (_, _) =>
        {
            var window = _viewFactory.Create<TWindow>();
            if (TopLevel.GetTopLevel(this) is Window owner)
            {
                window.Show(owner);
            }
            else
            {
                window.Show();
            }
        };
        buttons.Children.Add(button);
    }
}
