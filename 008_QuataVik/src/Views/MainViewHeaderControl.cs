using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using QuataVik.Services.Abstractions;

namespace QuataVik.Views;

/// <summary>Header of the main view: the top message and the quit button.</summary>
public sealed class MainViewHeaderControl : UserControl
{
    private readonly Button _quitButton;
    private IQuitService? _quitService;
    private IProcessRunner? _processRunner;

    public MainViewHeaderControl()
    {
        var title = new TextBlock
        {
            FontSize = 16,
            FontWeight = FontWeight.SemiBold,
            VerticalAlignment = VerticalAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            [!TextBlock.TextProperty] = new Binding("TopMessage"),
        };
        _quitButton = new Button { Content = "×", IsEnabled = false, [!Button.IsEnabledProperty] = new Binding("CanExit") };
        _quitButton.Click += (_, _) => _quitService?.CloseAllWindows();
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto"), Margin = new Avalonia.Thickness(12, 8) };
        grid.Children.Add(title);
        Grid.SetColumn(_quitButton, 1);
        grid.Children.Add(_quitButton);
        Content = grid;
    }

    internal void Initialize(
        IUiVisibilityService uiVisibility,
        IAppSettings appSettings,
        IUpdateFeedSettings updateFeedSettings,
        IUpdaterService updaterService,
        IQuitService quitService)
    {
        _quitService = quitService;
    }

    public void SetProcessRunner(IProcessRunner processRunner)
    {
        _processRunner = processRunner;
    }
}
