/*
 * Builds a zip diagnostic report from a user-entered title and reproduction steps, then lets the
 * user save it through the desktop file picker. System information loads in the background from
 * construction and may be added to the zip, along with the log file and its backups, the
 * configuration file and platform-specific diagnostics. The archive is first written to the temp
 * directory and then copied to the chosen path. The Title and StepsToReproduce setters validate
 * the value and re-check whether the save command can run. After a successful save the form is
 * cleared and a success dialog opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using obveLin.Navigation;
using obveLin.Services;
using obveLin.Util;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Egor92.MvvmNavigation.Abstractions;
using Microsoft.Extensions.Logging;

namespace obveLin.ViewModels;

public partial class ReportIssueViewModel : ViewModelBase
{
    private readonly ISystemInfoService systemInfoService;

    public ReportIssueViewModel(INavigationManagerContainer navigationManagerContainer, ISystemInfoService systemInfoService) : base("ReportIssue", navigationManagerContainer)
    {
        this.systemInfoService = systemInfoService;
        ValidationContext = new ValidationContext(this);
        // The load catches every exception, so this task never faults; until it finishes
        // SystemInfoText stays empty, and a report made before then leaves out system_info.txt.
        LoadSystemInfoTask = loadSystemInfoAsync();
    }

    internal Task LoadSystemInfoTask { get; }

    // Bug Report Fields
    private string title = "";

    private string stepsToReproduce = "";

    [Required(ErrorMessage = "Title is required")]
    public string Title
    {
        get => title;
        set
        {
            // The third argument asks for validation against the Required attribute, and the save
            // command's CanExecute is then re-checked because it reads this value.
            SetProperty(ref title, value, true);
            saveReportCommand.NotifyCanExecuteChanged();
        }
    }

    [ObservableProperty] bool includeSystemInfo = true;

    [ObservableProperty]
    string systemInfoText = "";

    [Required(ErrorMessage = "Steps to reproduce are required")]
    public string StepsToReproduce
    {
        get => stepsToReproduce;
        set
        {
            SetProperty(ref stepsToReproduce, value, true);
            saveReportCommand.NotifyCanExecuteChanged();
        }
    }

    [ObservableProperty]
    bool isSavingReport;

    private async Task loadSystemInfoAsync()
    {
        try
        {
            SystemInfoText = await systemInfoService.GetSystemInfoAsync();
        }
        catch (Exception ex)
        {
            Logger.Log($"Failed to load system info: {ex.Message}", LogLevel.Warning, "GUI");
            SystemInfoText = "System information unavailable";
        }
    }

    // Bug Report Commands
    private bool canGenerateReport => !string.IsNullOrWhiteSpace(Title) &&
                                     !string.IsNullOrWhiteSpace(StepsToReproduce) &&
                                     !IsSavingReport;

    internal async Task<string> generateReportInternalAsync()
    {
        // UTC with the invariant culture gives a name with only digits, hyphens and an underscore,
        // with no colons, so it is valid on every platform.
        var timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
        // The prefix has its spaces replaced by underscores, giving a name like
        // prefix_issue_report_<timestamp>.zip in the temp directory.
        var reportFileName = $"{"Object Mount".Replace(" ", "_")}_issue_report_{timestamp}.zip";
        var tempPath = Path.GetTempPath();
        var reportPath = Path.Combine(tempPath, reportFileName);

        // Create the zip file with all report contents
        await createReportArchiveAsync(reportPath);
        return reportPath;
    }

    private async Task createReportArchiveAsync(string zipPath)
    {
        // Disposing the archive at the end of the method writes the zip's central directory, and
        // this also happens on the early returns below.
        using var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create);

        // Create issue report text file
        var reportContent =
            $"Version: {AppVersionInfo.Version}{Environment.NewLine}" +
            $"Build: {AppVersionInfo.BuildHash}{Environment.NewLine}" ;

        var utcNow = DateTime.UtcNow;
        var reportText = $@"Issue Report Generated: {utcNow.ToString("yyyy-MM-dd HH:mm:ss UTC", CultureInfo.InvariantCulture)}
Title: {Title}

{reportContent}

Steps to Reproduce:
{StepsToReproduce}

System Information Included: {(IncludeSystemInfo ? "Yes" : "No")}";

        var reportEntry = archive.CreateEntry("issue_report.txt");
        // Each writer is disposed before the next entry is created, because an archive in Create
        // mode allows only one entry to be open for writing at a time.
        await using (var reportStream = reportEntry.Open())
        await using (var writer = new StreamWriter(reportStream))
        {
            await writer.WriteAsync(reportText);
        }

        // Add system info if included
        if (IncludeSystemInfo && !string.IsNullOrEmpty(SystemInfoText))
        {
            var systemInfoEntry = archive.CreateEntry("system_info.txt");
            await using var systemInfoStream = systemInfoEntry.Open();
            await using var systemInfoWriter = new StreamWriter(systemInfoStream);
            await systemInfoWriter.WriteAsync(SystemInfoText);
        }

        // Include logs and config for diagnostics
        await addFileToArchive(archive, Locations.LogPath, "miraVio.log");
        if (Directory.Exists(Locations.LogDirectory))
        {
            // Backup logs keep their own file names as entry names.
            foreach (var backup in Directory.GetFiles(Locations.LogDirectory, "*.backup"))
            {
                await addFileToArchive(archive, backup, Path.GetFileName(backup));
            }
        }
        await addFileToArchive(archive, Locations.ConfigurationFilePath, "config.json");

        // Windows adds its own log and stops here; the macOS diagnostics search only runs on other
        // platforms.
        if (WindowsHelper.IsOSWindows)
        {
            await addFileToArchive(archive, Locations.WindowsLogPath, "quaronex-winfsp.log");
            return;
        }

        // Include matching files from the macOS diagnostics directory and its subdirectories
        if (!Directory.Exists(Locations.MacDiagnosticsDirectory))
        {
            return;
        }

        // The whole tree is searched, but entries are named by file name only, so subdirectory
        // structure is not kept in the zip.
        var dirs = Directory.GetFiles(Locations.MacDiagnosticsDirectory, "miraVio*", SearchOption.AllDirectories);
        foreach (var diag in dirs)
        {
            var entryName = Path.GetFileName(diag);
            await addFileToArchive(archive, diag, entryName);
        }
    }

    private static async Task addFileToArchive(ZipArchive archive, string filePath, string entryName)
    {
        // Missing files are skipped without error, so a report can hold only the text entries.
        if (!File.Exists(filePath))
        {
            return;
        }

        var tempPath = Path.Combine(Path.GetTempPath(), "temp_" + entryName);
        // FileShare.ReadWrite lets the source be read while another process or this app still has
        // it open for writing, such as the live log; the copy goes to a temp file first.
        await using (var sourceStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        await using (var tempStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
        {
            await sourceStream.CopyToAsync(tempStream);
        }

        archive.CreateEntryFromFile(tempPath, entryName);

        if (File.Exists(tempPath))
        {
            File.Delete(tempPath);
        }
    }

    [RelayCommand(CanExecute = nameof(canGenerateReport))]
    async Task saveReportAsync()
    {
        // While this flag is set, canGenerateReport is false.
        IsSavingReport = true;
        try
        {
            var reportPath = await generateReportInternalAsync();
            var fileName = Path.GetFileName(reportPath);

            // Without a classic desktop lifetime or a window storage provider there is nowhere to
            // save, so the temp zip is deleted and the method returns without showing an error.
            if (Avalonia.Application.Current?.ApplicationLifetime
                    is not Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime desktop
                || desktop.MainWindow?.StorageProvider is not { } provider)
            {
                if (File.Exists(reportPath))
                {
                    File.Delete(reportPath);
                }
                return;
            }

            var file = await provider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = "Save Issue Report",
                SuggestedFileName = fileName,
                DefaultExtension = "zip",
                FileTypeChoices = new[] {
                    new FilePickerFileType("ZIP Archive") { Patterns = new[] { "*.zip" } }
                }
            });
            // A null result means the user closed the picker; the form keeps its contents and only
            // the temp zip is removed.
            if (file is not null)
            {
                var destPath = file.Path.LocalPath;
                File.Copy(reportPath, destPath, true);
                Logger.Log($"Issue report saved to: {destPath}", LogLevel.Information, "GUI");
                // Title and steps are read for the dialog before reset clears them, so this call
                // must come first.
                NavigationManagerContainer.DialogNavigationManager.Navigate("ReportIssueSuccess", new Dictionary<string,string>(StringComparer.Ordinal) {
                    {"title", Title },
                    {"steps", StepsToReproduce },
                    {"path", destPath }
                });
                reset();
            }

            // Clean up temp file
            if (File.Exists(reportPath))
            {
                File.Delete(reportPath);
            }
        }
        catch (Exception ex)
        {
            Logger.Log($"Failed to save report: {ex.Message}", LogLevel.Error, "GUI");
            DisplayErrorIfFail(ex, "Failed to Save Report");
        }
        finally
        {
            // Runs on success, cancel and failure alike, so the command becomes available again.
            IsSavingReport = false;
        }
    }

    void reset()
    {
        // Validation is turned off so the cleared fields do not at once show "required" errors.
        // The command is re-checked by hand because the validating setters are bypassed, and it
        // ends up disabled because both fields are empty.
        SetProperty(ref title, string.Empty, false);
        OnPropertyChanged(nameof(Title));
        SetProperty(ref stepsToReproduce, string.Empty, false);
        OnPropertyChanged(nameof(StepsToReproduce));
        saveReportCommand.NotifyCanExecuteChanged();
        IncludeSystemInfo = true;
    }

    [RelayCommand]
    void cancel()
    {
        reset();
        // Cancel clears the form first, so reopening the dialog starts from empty fields with
        // system info switched on.
        NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Empty);
    }
}
