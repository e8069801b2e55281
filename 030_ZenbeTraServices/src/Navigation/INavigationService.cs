using ZenbeTra.Core.ViewModel;

namespace ZenbeTra.Services.Navigation;

/// <summary>
/// Opens the view of a view model (found by ViewLocator) as the main window or as a modal one,
/// keeping the window stack.
/// </summary>
public interface INavigationService
{
    bool NavigateTo<T>(object parameter) where T : ViewModelBase;

    bool NavigateModal<T>(object parameter) where T : ViewModelBase;

    bool WindowsIsOpen(string nameWindow);

    bool CloseModal();

    void OpenBrowser<T>(object parameter) where T : ViewModelBase;

    void CloseApplication();
}
