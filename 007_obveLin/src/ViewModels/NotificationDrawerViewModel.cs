/*
 * Backs a notification drawer by exposing the notification service's own collection, keeping a
 * HasNotifications flag in step with it through CollectionChanged, and turning user actions into
 * commands. Update notifications get extra handling: dismissing, clearing, downloading, skipping
 * or reminding later first records the choice through UpdateNotificationHelper, then the
 * notification is removed from the service. Error notifications open a dialog chosen by occurrence
 * count. The handler subscribed in the constructor stays attached until Dispose detaches it.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using obveLin.Models;
using obveLin.Services;
using obveLin.Util;
using obveLin.Views;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace obveLin.ViewModels
{
    public partial class NotificationDrawerViewModel : ObservableObject, IDisposable
    {
        public bool IsDebugBuild { get; }
        private bool _disposed;
        private readonly INotificationService _notificationService;
        private readonly IUrlOpenerService _urlOpenerService;
        private readonly Action _closeDrawerAction;

        /// <summary>
        /// The toolkit generates a HasNotifications property from this field that raises
        /// PropertyChanged, so the view can bind to it.
        /// </summary>
        [ObservableProperty]
        private bool _hasNotifications;
        /// <summary>
        /// Returns the service's collection itself, so additions and removals made elsewhere reach
        /// the bound view without copying.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Notification> Notifications => _notificationService.Notifications;

        public NotificationDrawerViewModel(INotificationService notificationService, IUrlOpenerService urlOpenerService, Action closeDrawerAction = null)
        {
            _notificationService = notificationService;
            _urlOpenerService = urlOpenerService;
            _closeDrawerAction = closeDrawerAction;

            _notificationService.Notifications.CollectionChanged += OnNotificationsCollectionChanged;
            // Sets the flag from the current count, because the event only reports later changes.
            UpdateHasNotifications();
        }

        private void OnNotificationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateHasNotifications();
        }

        private void UpdateHasNotifications()
        {
            HasNotifications = Notifications.Count > 0;
        }

        [RelayCommand]
        private void DismissNotification(string id)
        {
            try
            {
                // An unknown id yields null, and the null-conditional check then skips the update
                // handling but still asks the service to remove the id.
                var notification = Notifications.FirstOrDefault(n => n.Id == id);
                if (notification?.Type == NotificationType.UpdateAvailable)
                {
                    Logger.Log("Update notification dismissed via X button - remind me later", Microsoft.Extensions.Logging.LogLevel.Information, "GUI");
                    // Runs without awaiting, so the notification is removed at once while the
                    // dismissal is recorded in the background.
                    UpdateNotificationHelper.DismissUpdateNotificationAsync().FireAndForget();
                }
                _notificationService.RemoveNotification(id);
            }
            catch (Exception ex)
            {
                Logger.Log($"Error dismissing notification: {ex.Message}", Microsoft.Extensions.Logging.LogLevel.Error, "GUI");
            }
        }

        [RelayCommand]
        private async Task ClearAll()
        {
            // This check must run before the service clears the collection; afterwards no update
            // notification would be found and the dismissal would not be recorded.
            if (Notifications.Any(n => n.Type == NotificationType.UpdateAvailable))
            {
                Logger.Log("Update notification dismissed via Clear All - remind me later", Microsoft.Extensions.Logging.LogLevel.Information, "GUI");
                await UpdateNotificationHelper.DismissUpdateNotificationAsync();
            }

            _notificationService.ClearAll();
        }

        [RelayCommand]
        private void CloseDrawer()
        {
            _closeDrawerAction?.Invoke();
        }

        [RelayCommand]
        private void OpenSimulator()
        {
            // Does nothing unless IsDebugBuild is true.
            if (!IsDebugBuild) return;
            var simWindow = new NotificationSimulatorWindow(_notificationService);
            simWindow.Show();
        }

        [RelayCommand]
        private void ShowErrorDetails(Notification notification)
        {
            if (notification.Payload is not ErrorNotificationPayload payload)
                return;

            Window dialog;
            // A count of 0 or 1 gets the single-error dialog, and 2 or more gets the list of
            // occurrences.
            if (notification.OccurrenceCount <= 1)
            {
                // Single occurrence — show simple dialog
                dialog = new CustomErrorDialog(payload.Title, payload.Latest.Summary, payload.Latest.FullDetails, payload.Latest.HasDetails);
            }
            else
            {
                // Multiple occurrences — show master/detail dialog
                dialog = new ErrorOccurrencesDialog(payload, notification.OccurrenceCount);
            }

            // Find the owner window for a proper modal dialog
            var desktop = Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime;
            // Shows the dialog modal to the main window only when that window exists and is
            // visible; otherwise it opens as a free window.
            if (desktop?.MainWindow is { IsVisible: true })
            {
                dialog.ShowDialog(desktop.MainWindow).FireAndForget();
            }
            else
            {
                dialog.Show();
            }
        }

        [RelayCommand]
        private void DownloadUpdate(Notification notification)
        {
            if (notification.Payload is UpdateCheckResult updateResult)
            {
                Logger.Log($"Opening download URL: {updateResult.DownloadUrl}", Microsoft.Extensions.Logging.LogLevel.Information, "GUI");
                _urlOpenerService.OpenUrl(updateResult.DownloadUrl);
                UpdateNotificationHelper.DismissUpdateNotificationAsync().FireAndForget();
            }
            // Runs even when the payload is not an update result, so any notification passed here
            // is removed.
            _notificationService.RemoveNotification(notification.Id);
        }

        [RelayCommand]
        private void SkipThisVersion(Notification notification)
        {
            if (notification.Payload is UpdateCheckResult updateResult)
            {
                Logger.Log($"Skipping update version: {updateResult.LatestVersion}", Microsoft.Extensions.Logging.LogLevel.Information, "GUI");
                UpdateNotificationHelper.SkipVersionAsync(updateResult.LatestVersion).FireAndForget();
            }
            // As in DownloadUpdate, removal does not depend on the payload type.
            _notificationService.RemoveNotification(notification.Id);
        }

        [RelayCommand]
        private void RemindMeLater1Day(Notification notification)
        {
            DismissForDuration(notification, DurationForDays(1));
        }

        [RelayCommand]
        private void RemindMeLater3Days(Notification notification)
        {
            DismissForDuration(notification, DurationForDays(3));
        }

        [RelayCommand]
        private void RemindMeLater1Week(Notification notification)
        {
            DismissForDuration(notification, DurationForDays(7));
        }

        /// <summary>
        /// Converts days to seconds: 1 day is 86400, 3 days is 259200 and 7 days is 604800, all
        /// well within int range.
        /// </summary>
        private static int DurationForDays(int days) => days * 24 * 60 * 60;

        private void DismissForDuration(Notification notification, int durationSeconds)
        {
            // Unlike the other update actions, this path does not check the payload type before
            // recording the dismissal.
            Logger.Log($"Update notification dismissed for {durationSeconds}s", Microsoft.Extensions.Logging.LogLevel.Information, "GUI");
            UpdateNotificationHelper.DismissUpdateNotificationAsync(durationSeconds).FireAndForget();
            _notificationService.RemoveNotification(notification.Id);
        }

        public void Dispose()
        {
            // The flag makes repeated calls harmless, so the handler is detached only once.
            if (!_disposed)
            {
                _notificationService.Notifications.CollectionChanged -= OnNotificationsCollectionChanged;
                _disposed = true;
            }
        }
    }
}
