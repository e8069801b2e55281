using Avalonia.Controls;
using Egor92.MvvmNavigation;

namespace obveLin.Navigation;

/// <summary>Navigates the pages of the main window.</summary>
public class MainNavigationManager(ContentControl frameControl) : NavigationManagerBase(frameControl);

/// <summary>Navigates the modal dialogs shown over the main window.</summary>
public class DialogNavigationManager(ContentControl frameControl) : NavigationManagerBase(frameControl);

public interface INavigationManagerContainer
{
    MainNavigationManager MainNavigationManager { get; }
    DialogNavigationManager DialogNavigationManager { get; }
}

public class NavigationManagerContainer(MainNavigationManager mainNavigationManager, DialogNavigationManager dialogNavigationManager)
    : INavigationManagerContainer
{
    public MainNavigationManager MainNavigationManager { get; } = mainNavigationManager;
    public DialogNavigationManager DialogNavigationManager { get; } = dialogNavigationManager;
}

public enum DialogResult { Cancel, Positive }
