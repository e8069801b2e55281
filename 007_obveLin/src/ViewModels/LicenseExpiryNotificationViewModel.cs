/*
 * Drives a license-expiry dialog. Its title, message, icon, colour and button labels all depend on
 * whether the installed license status equals EXPIRED. The constructor reads that status once. The
 * two button commands swap roles by state: when expired, primary opens the mail handler and
 * secondary closes with OK; otherwise primary closes with OK and secondary records a dismissal and
 * closes with Cancel. Errors from opening the mail handler or copying to the clipboard go to
 * DisplayErrorIfFail.
 */
using System.Diagnostics;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using obveLin.Models;
using obveLin.Util;
using Egor92.MvvmNavigation.Abstractions;
using System;
using System.Threading.Tasks;

namespace obveLin.ViewModels;

public partial class LicenseExpiryNotificationViewModel : ViewModelBase
{
    [ObservableProperty]
    private LicenseExpiryStatus expiryStatus;

    public static string RenewalsEmail => "renewals@vendor.example";

    /// <summary>
    /// The non-expired title is singular only at exactly one: DaysRemaining 1 gives "Day", while 0
    /// or 5 give "Days".
    /// </summary>
    public string Title => ExpiryStatus == LicenseExpiryStatus.EXPIRED
        ? "Object Mount License Expired"
        : $"License Expires in {ExpiryStatus.DaysRemaining} Day{(ExpiryStatus.DaysRemaining == 1 ? "" : "s")}";

    public string Message => ExpiryStatus == LicenseExpiryStatus.EXPIRED
        ? "Contact sales to renew your license"
        : "Renew now to avoid interruption";

    public string Icon => ExpiryStatus == LicenseExpiryStatus.EXPIRED
        ? "fa-exclamation-triangle"
        : "fa-regular fa-calendar";

    public string IconColor => ExpiryStatus == LicenseExpiryStatus.EXPIRED
        ? "#FF6B35"
        : "#F5A623";

    public string PrimaryButtonText => ExpiryStatus == LicenseExpiryStatus.EXPIRED
        ? "Contact Sales"
        : "Renew License";

    public string SecondaryButtonText => ExpiryStatus == LicenseExpiryStatus.EXPIRED
        ? "Renew License"
        : "Remind Me Later";

    public LicenseExpiryNotificationViewModel(string navKey, Navigation.INavigationManagerContainer navigationManagerContainer, Services.IQuaronexManagerInterop quaronexManagerInterop) : base(navKey, navigationManagerContainer)
    {
        // The status is captured only here, so the computed properties keep reflecting it until
        // ExpiryStatus is reassigned.
        ExpiryStatus = quaronexManagerInterop.InstalledLicense.GetExpiryStatus();
    }

    [RelayCommand]
    private async Task handlePrimaryAction()
    {
        if (ExpiryStatus == LicenseExpiryStatus.EXPIRED)
        {
            try
            {
                var mailtoUri = $"mailto:{RenewalsEmail}";
                // UseShellExecute true lets the OS hand the mailto URI to the default mail handler
                // rather than treating it as an executable path.
                var processInfo = new ProcessStartInfo
                {
                    FileName = mailtoUri,
                    UseShellExecute = true
                };
                // Process.Start may return null when no new process is started, so there is then
                // nothing to wait for.
                var waitTask = Process.Start(processInfo)?.WaitForExitAsync();
                if (waitTask != null)
                {
                    await waitTask;
                }
            }
            catch (Exception ex)
            {
                DisplayErrorIfFail(new InvalidOperationException("Failed to open email client", ex), "Email Client Error");
            }
        }
        else
        {
            NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.OK);
        }
    }

    [RelayCommand]
    private void handleSecondaryAction()
    {
        if (ExpiryStatus == LicenseExpiryStatus.EXPIRED)
        {
            NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.OK);
        }
        else
        {
            // The secondary button in the non-expired state is the only path that closes the
            // dialog with Cancel.
            LicenseNotificationHelper.DismissLicenseNotificationAsync();
            NavigationManagerContainer.DialogNavigationManager.ClearView(NavArg.Cancel);
        }
    }

    [RelayCommand]
    private async Task copyEmail()
    {
        try
        {
            // The clipboard is reached only through a desktop lifetime's main window; if there is
            // none, or no clipboard, the copy silently does nothing.
            if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop && desktop.MainWindow != null)
            {
                var clipboard = desktop.MainWindow.Clipboard;
                if (clipboard != null)
                {
                    await clipboard.SetTextAsync(RenewalsEmail);
                }
            }
        }
        catch (Exception ex)
        {
            DisplayErrorIfFail(new InvalidOperationException("Failed to copy email to clipboard", ex), "Copy Failed");
        }
    }
}
