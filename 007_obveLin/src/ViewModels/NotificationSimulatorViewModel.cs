/*
 * Simulates notification scenarios by hand: each relay command sends a fixed set of errors,
 * notifications or dismissals to the injected notification service. Bound text properties supply a
 * custom error's title, summary, tag and subject, plus the tag and subject used for dismissal. The
 * commands keep no state beyond these properties and do all their work through the service.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using obveLin.Models;
using obveLin.Services;

namespace obveLin.ViewModels;

public partial class NotificationSimulatorViewModel : ObservableObject
{
    /// <summary>
    /// Set once in the constructor; every command calls it directly and none checks it for null.
    /// </summary>
    private readonly INotificationService _notifications;

    // ---- Custom Error builder ----
    [ObservableProperty]
    private string _customTitle = "Debug Error";

    [ObservableProperty]
    private string _customSummary = "Something went wrong";

    /// <summary>
    /// A blank or whitespace-only tag or subject here is sent to ReportError as null rather than as
    /// an empty string.
    /// </summary>
    [ObservableProperty]
    private string _customTag = "";

    [ObservableProperty]
    private string _customSubject = "";

    // ---- Dismiss-by-tag controls ----
    [ObservableProperty]
    private string _dismissTag = "";

    /// <summary>
    /// A blank subject makes DismissCustom pass a null subject; a blank DismissTag turns both
    /// dismiss commands into no-ops.
    /// </summary>
    [ObservableProperty]
    private string _dismissSubject = "";

    public NotificationSimulatorViewModel(INotificationService notifications)
    {
        _notifications = notifications;
    }

    // ---- Combine simulations ----

    [RelayCommand]
    private void SimulateTenMixedErrors()
    {
        // Mixed sources, repeated identical errors
        _notifications.ReportError("License", new Exception("License server unreachable"), tag: "background-error:license");
        // This call repeats the one above exactly, with the same source, message and tag, so the
        // service receives a duplicate. The command makes ten calls in all: 2 + 2 + 1 + 4 + 1.
        _notifications.ReportError("License", new Exception("License server unreachable"), tag: "background-error:license");

        _notifications.ReportError("Credentials", new Exception("Credentials listing failed"), tag: "background-error:credentials");
        _notifications.ReportError("Credentials", new Exception("Credentials listing failed"), tag: "background-error:credentials");

        _notifications.ReportError("Mounts Config", new Exception("Config read error"), tag: "background-error:mounts-config");

        // The four mount errors share one tag but each has its own subject, so they can be
        // dismissed one at a time by subject or all together by tag.
        _notifications.ReportError("Mount", new Exception("Mount A failed"), tag: "background-error:mount", subject: "mount-A");
        _notifications.ReportError("Mount", new Exception("Mount B failed"), tag: "background-error:mount", subject: "mount-B");
        _notifications.ReportError("Mount", new Exception("Mount C failed"), tag: "background-error:mount", subject: "mount-C");
        _notifications.ReportError("Mount", new Exception("Mount D failed"), tag: "background-error:mount", subject: "mount-D");

        // Repeat the last D
        _notifications.ReportError("Mount", new Exception("Mount D failed"), tag: "background-error:mount", subject: "mount-D");
    }

    [RelayCommand]
    private void SimulateThreeMountFailures()
    {
        // Uses the same tag and subjects that RecoverTwoOfThreeMounts and RecoverAllMounts target.
        _notifications.ReportError("Mount", new Exception("Mount A failed"), tag: "background-error:mount", subject: "mount-A");
        _notifications.ReportError("Mount", new Exception("Mount B failed"), tag: "background-error:mount", subject: "mount-B");
        _notifications.ReportError("Mount", new Exception("Mount C failed"), tag: "background-error:mount", subject: "mount-C");
    }

    [RelayCommand]
    private void RecoverTwoOfThreeMounts()
    {
        // Dismiss mount-B and mount-C; mount-A error remains
        _notifications.Dismiss(tag: "background-error:mount", subject: "mount-B");
        _notifications.Dismiss(tag: "background-error:mount", subject: "mount-C");
    }

    [RelayCommand]
    private void RecoverAllMounts()
    {
        // Dismisses by tag only, with no subject, so every subject reported under
        // "background-error:mount" is covered.
        _notifications.DismissAllWithTag("background-error:mount");
    }

    [RelayCommand]
    private void RepeatSameErrorFiveTimes()
    {
        // Five calls with the same source and message and no tag or subject, for i from 0 to 4.
        for (int i = 0; i < 5; i++)
        {
            _notifications.ReportError("Debug", new Exception("Network unreachable"));
        }
    }

    /// <summary>
    /// Each push puts the current time in its message, so repeated pushes differ in text but share
    /// the "update-available" tag; the version strings in the payload are fixed sample values.
    /// </summary>
    [RelayCommand]
    private void PushUpdateAvailable()
    {
        // Use a known tag so future pushes Replace, not accumulate
        _notifications.AddNotification(new Notification
        {
            Type = NotificationType.UpdateAvailable,
            Title = "Update Available",
            Message = $"Simulated update at {DateTime.Now:HH:mm:ss}",
            Tag = "update-available",
            CollapseMode = NotificationCollapseMode.Replace,
            Payload = new UpdateCheckResult
            {
                CurrentVersion = "1.0.0",
                LatestVersion = "2.0.0",
                DownloadUrl = "https://example.com"
            }
        });
    }

    [RelayCommand]
    private void PushOneOfEachType()
    {
        // Info and warning go through AddNotification with no tag, while the error goes through
        // ReportError, so both entry points are used.
        _notifications.AddNotification(new Notification
        {
            Type = NotificationType.Info,
            Title = "Info",
            Message = "Info message"
        });
        _notifications.AddNotification(new Notification
        {
            Type = NotificationType.Warning,
            Title = "Warning",
            Message = "Warning message"
        });
        _notifications.ReportError("Error", new Exception("Error message"));
    }

    [RelayCommand]
    private void ClearAll()
    {
        _notifications.ClearAll();
    }

    [RelayCommand]
    private void ReportCustomError()
    {
        // Use user-provided tag/subject, defaulting to none for Combine path
        var tag = string.IsNullOrWhiteSpace(CustomTag) ? null : CustomTag;
        var subject = string.IsNullOrWhiteSpace(CustomSubject) ? null : CustomSubject;
        // The summary text is wrapped in a new Exception because ReportError takes an exception,
        // not a message string.
        _notifications.ReportError(CustomTitle, new Exception(CustomSummary), tag: tag, subject: subject);
    }

    [RelayCommand]
    private void DismissCustom()
    {
        // Without a tag nothing is dismissed; a subject on its own never triggers a call.
        if (string.IsNullOrWhiteSpace(DismissTag))
            return;

        var subject = string.IsNullOrWhiteSpace(DismissSubject) ? null : DismissSubject;
        _notifications.Dismiss(DismissTag, subject: subject);
    }

    [RelayCommand]
    private void DismissAllCustom()
    {
        // Returns early on a blank tag, so DismissAllWithTag is never called with an empty or
        // whitespace tag.
        if (string.IsNullOrWhiteSpace(DismissTag))
            return;

        _notifications.DismissAllWithTag(DismissTag);
    }
}
