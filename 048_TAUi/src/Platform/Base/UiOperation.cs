/*
 * Base class for platform UI operations, all run on Avalonia's UI thread. It hosts a folder picker
 * and marshals window display to the UI thread at idle priority. It also runs a notification
 * pipeline: QueueNotification builds windows on the UI thread and enqueues them under a lock, and
 * a background loop started in the constructor dequeues them one at a time. Each dequeued
 * notification is shown with a timer that closes it automatically. Subclasses supply
 * ShouldCalculateTaskBar, which every notification window receives, and the master-agent error
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Microsoft.Extensions.Logging;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Models;
using TA.Ui.Support;
using TA.Ui.Window.CryptoPro.ViewModel;
using TA.Ui.Window.Notifications.View;
using TA.Ui.Window.Notifications.ViewModel;
using UserNotification = TA.Ui.Window.Notifications.ViewModel.Notification;

namespace TA.Ui.Platform.Base;

public abstract class UiOperation : IUiOperation
{
    protected readonly Microsoft.Extensions.Logging.ILogger Logger;
    /// <summary>
    /// This queue is filled on the UI thread and drained by the loop started in the constructor. It
    /// is a plain Queue guarded by a lock on itself.
    /// </summary>
    private readonly Queue<TA.Ui.Window.Notifications.View.Notification> _notificationsQueue = new();
    /// <summary>
    /// This single value sets both the auto-close timer of each notification and the loop's pause
    /// after showing one.
    /// </summary>
    private const int NotificationTimeOutSec = 15;
    
    public abstract bool ShouldCalculateTaskBar { get; }

    protected UiOperation(Microsoft.Extensions.Logging.ILogger logger)
    {
        Logger = logger;
        // Starts the notification loop on the thread pool. It runs for the object's lifetime and
        // its task is not stored.
        Task.Run(async () => await ProcessQueue());
    }
        
    public virtual async Task<string> SelectDirectoryByUser(string description)
    {
        // The picker needs a window's StorageProvider, so a 1x1 minimized window kept off the
        // taskbar is created on the UI thread as its host. The finally block closes it whether the
        // picker returns or throws.
        string? path = await Dispatcher.UIThread.InvokeAsync(async () =>
        {
            Avalonia.Controls.Window newWindow = new Avalonia.Controls.Window
            {
                IsVisible = true,
                ShowInTaskbar = false,
                Width = 1,
                Height = 1,
                WindowState = WindowState.Minimized,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };

            try
            {
              
                // If the Desktop folder cannot be resolved this is null, and the picker falls back
                // to its default start location.
                IStorageFolder? suggestedStartLocation =
                    await newWindow.StorageProvider.TryGetWellKnownFolderAsync(WellKnownFolder.Desktop);
                IReadOnlyList<IStorageFolder>? selectedFolders = await newWindow.StorageProvider.OpenFolderPickerAsync(
                    new FolderPickerOpenOptions
                    {
                        Title = description,
                        AllowMultiple = false,
                        SuggestedStartLocation = suggestedStartLocation
                    });
                
                // Yields null when the user cancels (an empty list) or when the chosen folder has
                // no local path.
                return selectedFolders.FirstOrDefault()?.TryGetLocalPath();
            }
            finally
            {
                newWindow.Close();
            }
        });
       
        return path;
    }

    public async Task ShowWindowWrapper(Func<Task> showWindowFunc)
    {
        Logger.LogInformation("Проверяем текущий поток для показа окна");
        // On the UI thread the function runs at once. From any other thread it is posted at
        // SystemIdle, the lowest priority, so it runs after pending dispatcher work, and the
        // caller awaits it.
        if(Dispatcher.UIThread.CheckAccess())
        {
            // Необходимо для того,чтоб не проскакивало окно Логгера, который рендерится на том же потоке
            Logger.LogInformation("Текущий поток позволяет выбрать сразу");
            await showWindowFunc();
            return;
        }

        Logger.LogInformation($"Наличие задач с большим приоритетом {Dispatcher.UIThread.HasJobsWithPriority(DispatcherPriority.SystemIdle)}");
        Task invokeAsync = Dispatcher.UIThread.InvokeAsync(async () =>
        {
            await showWindowFunc();
        }, DispatcherPriority.SystemIdle);
        Logger.LogInformation("Создали запрос. Ждем");
        await invokeAsync;
        Logger.LogInformation("Дождались");
    }

    public void QueueNotification(NotificationInfo notificationInfo)
    {
        Logger.LogTrace("Добавляем уведомление " + notificationInfo.Text.StartText + "... в очередь.");
        // Notification windows are created in QueueInternal, so it must run on the UI thread. From
        // another thread the caller is blocked by Wait until the UI thread has run it at
        // SystemIdle.
        if(Dispatcher.UIThread.CheckAccess())
        {
            Logger.LogTrace("Добавляем в текущем потоке, посколько он UI.");
            // Необходимо для того,чтоб не проскакивало окно Логгера, который рендерится на том же потоке
            QueueInternal(notificationInfo);
            return;
        }
         
        
        Logger.LogInformation($"Наличие задач с большим приоритетом {Dispatcher.UIThread.HasJobsWithPriority(DispatcherPriority.SystemIdle)}");
        DispatcherOperation invokeAsync = Dispatcher.UIThread.InvokeAsync(() =>
        {
            // Необходимо для того,чтоб не проскакивало окно Логгера, который рендерится на том же потоке
            QueueInternal(notificationInfo);
        }, DispatcherPriority.SystemIdle);
        Logger.LogInformation("Создали запрос. Ждем");
        invokeAsync.Wait();
        Logger.LogInformation("Дождались");
    }
    
    public abstract Task ShowMasterAgentUnavailableErrorWindow();

    private void QueueInternal(NotificationInfo notificationInfo)
    {
        try
        {
            // If building the view model or window throws, the error is logged and this
            // notification is dropped without being enqueued.
            UserNotification notificationModel = new(notificationInfo);
            Window.Notifications.View.Notification notification =
                new Window.Notifications.View.Notification(ShouldCalculateTaskBar)
                {
                    DataContext = notificationModel
                };

            notification.AddCloseEvent();
            lock (_notificationsQueue)
            {
                _notificationsQueue.Enqueue(notification);
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Ошибка при попытке добавить уведомление в очередь.");
        }
    }

    private async Task ProcessQueue()
    {
        while (true)
        {
            await Task.Delay(100);
            TA.Ui.Window.Notifications.View.Notification notification;
            lock (_notificationsQueue)
            {
                // Continue leaves the lock and goes back to the 100 ms delay, so an empty queue is
                // polled ten times a second.
                if (!_notificationsQueue.Any()) continue;
                notification = _notificationsQueue.Dequeue();
            }

            Logger.LogInformation("Проверяем текущий поток для показа уведомления");
            // The loop runs on the thread pool, so the else branch is the usual path. The blocking
            // Wait keeps the next dequeue from happening until this notification has been shown.
            if(Dispatcher.UIThread.CheckAccess())
            {
                // Необходимо для того,чтоб не проскакивало окно Логгера, который рендерится на том же потоке
                Logger.LogInformation("Текущий поток позволяет показать сразу");
                ShowNotification(notification);
            }
            else
            {
                Logger.LogInformation($"Наличие задач с большим приоритетом {Dispatcher.UIThread.HasJobsWithPriority(DispatcherPriority.SystemIdle)}");
                var invokeAsync = Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // Необходимо для того,чтоб не проскакивало окно Логгера, который рендерится на том же потоке
                    ShowNotification(notification);
                }, DispatcherPriority.SystemIdle);
                Logger.LogInformation("Создали запрос. Ждем");
                invokeAsync.Wait();
                Logger.LogInformation("Дождались");
            }

            // Pacing: after each show the loop pauses 15 s plus 1 s, plus the 100 ms poll. Three
            // queued notifications appear at about 0.1 s, 16.2 s and 32.3 s, one at a time.
            await Task.Delay(TimeSpan.FromSeconds(NotificationTimeOutSec));
            await Task.Delay(1000);
        }
    }

    private void ShowNotification(Window.Notifications.View.Notification notification)
    {
        Logger.LogTrace("Начало показа нотификации");
        // The MaxValue priority lets the tick run ahead of other dispatcher work. After 15 s it
        // stops itself and closes the window.
        DispatcherTimer? timer = new(
            TimeSpan.FromSeconds(NotificationTimeOutSec),
            DispatcherPriority.MaxValue,
            (sender, _) =>
            {
                Logger.LogTrace("Запрос на отключение показа нотификации");
                if (sender is DispatcherTimer { IsEnabled: true } dispatcher) dispatcher.Stop();
                notification.Close();
            });

        timer.Start();
        notification.Show();

        // If the window closes early, this handler stops the timer so its tick does not close the
        // window again. Because the 15 s timer is shorter than the loop's 16 s pause, a
        // notification normally closes before the next one appears.
        notification.Closed += (_, _) =>
        {
            Logger.LogTrace("Нотификация закрыта, останавливаем таймер");
            timer.Stop();
        };
        
    }
    
    public async Task ShowCpLicenseExpiredWindow()
    {
        Logger.LogInformation("Открываем окно об истечении лицензии Крипто Про");
        // Both license methods differ only in their view model, and each goes through
        // ShowCpLicenseExpiration.
        LicenseExpired viewModel = new();
        await ShowCpLicenseExpiration(viewModel);
    }

    public async Task ShowCpLicenseWillExpireSoonWindow(DateTime expirationDate)
    {
        Logger.LogInformation("Открываем окно о скором истечении лицензии Крипто Про");
        LicenseWillExpireSoon viewModel = new(expirationDate);
        await ShowCpLicenseExpiration(viewModel);
    }

    private async Task ShowCpLicenseExpiration(BaseLicenseExpiration licenseExpiration)
    {
        // Goes through ShowWindowWrapper so the window is created and shown on the UI thread, then
        // awaits the window's ShowDialog call.
        await ShowWindowWrapper(async () =>
        {
            Window.Common.View.Instruction? window = new() { DataContext = licenseExpiration };
            window.AddCloseEvent();
            // Необходимо для того чтоб скролло появлялся. В линуксе не появляется при уже созданном окне
            await window.ShowDialog();
        });
    }
}
