using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Input;
using CommunityToolkit.Mvvm.DependencyInjection;
using obveLin.Navigation;

namespace obveLin.Views;

/// <summary>
/// The settings window: a page frame and, over it, the dialog frame.
/// </summary>
public partial class MainWindow : Window
{
    public ICommand? QuitCommand { get; set; }

    public MainWindow()
    {
        InitializeComponent();
        DialogFrame.PropertyChanged += (_, e) =>
        {
            if (e.Property == ContentControl.ContentProperty) DialogHost.IsVisible = DialogFrame.Content != null;
        };
    }

    private void OnBackdropPressed(object? sender, PointerPressedEventArgs e)
    {
        if (e.Source != DialogHost) return;
        var dialogs = Ioc.Default.GetService<INavigationManagerContainer>()?.DialogNavigationManager;
        if (dialogs is { CanClickAwayToClear: true }) dialogs.ClearView(Egor92.MvvmNavigation.Abstractions.NavArg.Cancel);
    }
}
