using CommunityToolkit.Mvvm.Input;
using Egor92.MvvmNavigation.Abstractions;
using obveLin.Navigation;
using obveLin.Services;

namespace obveLin.ViewModels;

/// <summary>
/// Tells where the issue report was saved; it comes from the report page with "title", "steps"
/// and "path".
/// </summary>
public partial class ReportIssueSuccessViewModel(INavigationManagerContainer navigationManagerContainer, IUrlOpenerService urlOpenerService)
    : ViewModelBase("ReportIssueSuccess", navigationManagerContainer), INavigatedToAware
{
    public const string SupportEmail = "support@example.com";

    private string _title = "";
    private string _steps = "";
    private string _reportFilePath = "";

    public string ReportFilePath { get => _reportFilePath; private set { SetProperty(ref _reportFilePath, value); OnPropertyChanged(nameof(ReportFileName)); } }
    public string ReportFileName => Path.GetFileName(ReportFilePath);

    public void OnNavigatedTo(object? arg)
    {
        if (arg is not IReadOnlyDictionary<string, string> report) return;
        _title = report.GetValueOrDefault("title", "");
        _steps = report.GetValueOrDefault("steps", "");
        ReportFilePath = report.GetValueOrDefault("path", "");
    }

    [RelayCommand]
    private void OpenFolder() => PathUtil.OpenPathInFileManager(Path.GetDirectoryName(ReportFilePath) ?? ReportFilePath);

    /// <summary>
    /// Opens a mail to support with the report's title and steps; the zip is attached by the user.
    /// </summary>
    [RelayCommand]
    private void SubmitViaEmail() => urlOpenerService.OpenUrl(
        $"mailto:{SupportEmail}?subject={Uri.EscapeDataString(_title)}&body={Uri.EscapeDataString(_steps + "\n\nReport: " + ReportFileName)}");

    [RelayCommand]
    private void Finish() => NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.OK);
}
