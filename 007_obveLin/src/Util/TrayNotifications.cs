/*
 * Shows toast-style notification windows in the bottom-right corner of the primary screen, keeping
 * at most one on screen at a time. A new request while a toast is visible rewrites that window's
 * texts and restarts its timer instead of opening another. Every public entry point marshals onto
 * the Avalonia UI thread, and `_active` is read and written only there. A timer tick starts a
 * cancellable fade-out that ends in Close. The window's Closed handler clears the shared state, so
 * any way of closing (button, click, fade or API) ends up in the same cleanup.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Button = Avalonia.Controls.Button;
using TextBlock = Avalonia.Controls.TextBlock;
using Window = Avalonia.Controls.Window;

namespace obveLin.Util;

public static class TrayNotifications
{
    /// <summary>
    /// Holds the live toast's window and the text blocks that are rewritten in place on update. The
    /// id, dismissal callback and fade token are mutable because each update replaces them.
    /// </summary>
    private sealed class ActiveToast
    {
        public required Window Window { get; init; }

        public required TextBlock IconText { get; init; }

        public required TextBlock TitleText { get; init; }

        public required TextBlock MessageText { get; init; }

        public required TextBlock CountText { get; init; }

        public required DispatcherTimer Timer { get; init; }

        public string? NotificationId;

        public Action? OnUserDismissed;

        /// <summary>
        /// Set only when the display timer fires. It is cancelled by an update or by closing, so a
        /// fade already running stops before it can close the window.
        /// </summary>
        public CancellationTokenSource? FadeOutCts;
    }

    /// <summary>
    /// The single visible toast, or null. It is reset to null in the window's Closed handler.
    /// </summary>
    private static ActiveToast? _active;

    /// <summary>
    /// Closes only when the visible toast carries this exact id. If a toast with another id has
    /// since replaced it, the call does nothing.
    /// </summary>
    public static void CloseNotification(string notificationId)
    {
        RunOnUIThread(() =>
        {
            if (_active?.NotificationId == notificationId)
            {
                _active.Window.Close();
            }
        });
    }

    public static void CloseActive()
    {
        RunOnUIThread(() => _active?.Window.Close());
    }

    /// <summary>
    /// Changes only the "· N notifications" label. It does nothing when no toast is open.
    /// </summary>
    public static void UpdateActiveCount(int totalCount)
    {
        RunOnUIThread(() =>
        {
            if (_active != null)
            {
                ApplyCount(_active.CountText, totalCount);
            }
        });
    }

    /// <summary>
    /// Runs immediately when already on the UI thread, so the effect is visible on return.
    /// Otherwise the action is posted and runs later, after the caller has returned.
    /// </summary>
    private static void RunOnUIThread(Action action)
    {
        if (Dispatcher.UIThread.CheckAccess())
        {
            action();
        }
        else
        {
            Dispatcher.UIThread.Post(action);
        }
    }

    public static void ShowNotification(
        string title,
        string message,
        string iconEmoji = "ℹ️",
        int displayDuration = 8,
        string? notificationId = null,
        Action? onUserDismissed = null,
        int occurrenceCount = 1,
        int totalCount = 1)
    {
        RunOnUIThread(() =>
        {
            // Reuses the open window rather than stacking a second one. The old id and callback
            // are discarded in favour of the new ones.
            if (_active != null)
            {
                UpdateActiveToast(_active, title, message, iconEmoji, displayDuration, notificationId, onUserDismissed, occurrenceCount, totalCount);
                return;
            }

            _active = CreateToastWindow(title, message, iconEmoji, displayDuration, notificationId, onUserDismissed, occurrenceCount, totalCount);
        });
    }

    private static void UpdateActiveToast(ActiveToast active, string title, string message, string iconEmoji, int displayDuration, string? notificationId, Action? onUserDismissed, int occurrenceCount, int totalCount)
    {
        active.IconText.Text = iconEmoji;
        active.TitleText.Text = FormatTitle(title, occurrenceCount);
        active.MessageText.Text = message;
        active.NotificationId = notificationId;
        active.OnUserDismissed = onUserDismissed;
        ApplyCount(active.CountText, totalCount);

        // Cancels any fade-out in progress and restores full opacity, so a fading toast becomes
        // fully visible again. Restarting the timer gives the new message the whole
        // displayDuration from this moment.
        active.FadeOutCts?.Cancel();
        active.FadeOutCts = null;
        active.Window.Opacity = 1.0;
        active.Timer.Stop();
        active.Timer.Interval = TimeSpan.FromSeconds(displayDuration);
        active.Timer.Start();
    }

    private static string FormatTitle(string title, int occurrenceCount)
    {
        // For example, "Sync failed" with 3 becomes "Sync failed (×3)". Counts of 1 or less leave
        // the title unchanged.
        return occurrenceCount > 1 ? $"{title} (×{occurrenceCount})" : title;
    }

    private static void ApplyCount(TextBlock countText, int totalCount)
    {
        // For example, 5 shows " · 5 notifications". A count of 1 or less hides the label
        // entirely.
        if (totalCount > 1)
        {
            countText.Text = $" · {totalCount} notifications";
            countText.IsVisible = true;
        }
        else
        {
            countText.Text = string.Empty;
            countText.IsVisible = false;
        }
    }

    private static ActiveToast CreateToastWindow(
        string title,
        string message,
        string iconEmoji,
        int displayDuration,
        string? notificationId,
        Action? onUserDismissed,
        int occurrenceCount,
        int totalCount)
    {
        var window = new Window
        {
            Width = 370,
            Height = 120,
            SystemDecorations = SystemDecorations.BorderOnly,
            Title = "Notification",
            ShowInTaskbar = false,
            Topmost = true,
            CanResize = false,
            Background = new SolidColorBrush(Color.Parse("#E6E6E6")), // Light gray background
            WindowStartupLocation = WindowStartupLocation.Manual,
            Opacity = 0, // Start transparent for fade-in effect
            BorderThickness = new Thickness(1),
            BorderBrush = new SolidColorBrush(Color.Parse("#CCCCCC"))
        };
        
        // Make window clickable and add click handler
        window.Cursor = new Cursor(StandardCursorType.Hand);
        // Clicking anywhere on the toast brings the main window forward and closes the toast
        // without invoking OnUserDismissed. If there is no classic desktop lifetime or main
        // window, the click does nothing.
        window.PointerReleased += (_, _) => 
        {
            if ((Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow is { } mainWindow)
            {
                mainWindow.Show();
                mainWindow.Activate();
                window.Close();
            }
        };

        // A Panel stacks its children, so the close button overlays the grid's top-right corner.
        // The text panel's 30px right margin keeps the text clear of the 24px button.
        var contentPanel = new Panel { Margin = new Thickness(10) };

        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

        var iconText = new TextBlock
        {
            Text = iconEmoji,
            FontSize = 24,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 0, 12, 0)
        };
        Grid.SetColumn(iconText, 0);

        var textPanel = new StackPanel
        {
            Spacing = 4,
            Margin = new Thickness(0, 0, 30, 0),
        };
        Grid.SetColumn(textPanel, 1);

        var attribution = new TextBlock
        {
            Text = "Object Mount",
            Foreground = new SolidColorBrush(Color.Parse("#666666")),
            FontSize = 12,
            Opacity = 0.8
        };

        var countText = new TextBlock
        {
            Text = string.Empty,
            Foreground = new SolidColorBrush(Color.Parse("#666666")),
            FontSize = 12,
            Opacity = 0.8,
            IsVisible = false
        };

        var headerPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Children = { attribution, countText }
        };

        var titleText = new TextBlock
        {
            Text = FormatTitle(title, occurrenceCount),
            FontWeight = FontWeight.Bold,
            Foreground = new SolidColorBrush(Color.Parse("#333333")),
            FontSize = 14,
            TextWrapping = TextWrapping.Wrap
        };
        ApplyCount(countText, totalCount);

        var messageText = new TextBlock
        {
            Text = message,
            TextWrapping = TextWrapping.Wrap,
            Foreground = new SolidColorBrush(Color.Parse("#555555")),
            FontSize = 13,
            MaxLines = 3
        };

        textPanel.Children.Add(headerPanel);
        textPanel.Children.Add(titleText);
        textPanel.Children.Add(messageText);

        grid.Children.Add(iconText);
        grid.Children.Add(textPanel);

        var closePanel = new Panel();

        var closeButton = new Button
        {
            Content = "✕",
            Width = 24,
            Height = 24,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top,
            Background = Brushes.Transparent,
            Foreground = new SolidColorBrush(Color.Parse("#888888")),
            Padding = new Thickness(4),
            BorderThickness = new Thickness(0),
            Margin = new Thickness(0, 0, 0, 0)
        };

        closePanel.Children.Add(closeButton);

        contentPanel.Children.Add(grid);
        contentPanel.Children.Add(closePanel);

        window.Content = contentPanel;

        var timer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(displayDuration)
        };

        var active = new ActiveToast
        {
            Window = window,
            IconText = iconText,
            TitleText = titleText,
            MessageText = messageText,
            CountText = countText,
            Timer = timer,
            NotificationId = notificationId,
            OnUserDismissed = onUserDismissed
        };

        // Reads OnUserDismissed from `active` at click time, so a callback installed by a later
        // update is the one invoked.
        closeButton.Click += (_, _) =>
        {
            active.OnUserDismissed?.Invoke();
            window.Close();
        };

        // Stops the timer so the fade runs only once. The new token is stored where updates and
        // the Closed handler can cancel it.
        timer.Tick += (_, _) =>
        {
            timer.Stop();
            var cts = new CancellationTokenSource();
            active.FadeOutCts = cts;
            CloseWithFadeOut(window, cts.Token).FireAndForget();
        };

        // Clears `_active` only if it still points at this toast, so closing one toast cannot wipe
        // out a different one that has since taken its place.
        window.Closed += (_, _) =>
        {
            active.Timer.Stop();
            active.FadeOutCts?.Cancel();
            if (ReferenceEquals(_active, active))
            {
                _active = null;
            }
        };

        window.Show();

        var screen = window.Screens.Primary;
        // Positions the window 20px inside the working area's bottom-right corner, converting its
        // size to physical pixels. For example, with a right edge of 1920 and scaling 1.0, x =
        // 1920 - 370 - 20 = 1530. With no primary screen the position is left unset.
        if (screen != null)
        {
            PixelRect workingArea = screen.WorkingArea;
            var scaling = screen.Scaling;

            var x = workingArea.Right - (int)(window.Width * scaling) - 20;
            var y = workingArea.Bottom - (int)(window.Height * scaling) - 20;

            window.Position = new PixelPoint(x, y);
        }

        // The fade-in is not awaited, so the timer starts now and the display duration includes
        // the roughly 190ms fade.
        FadeInWindow(window);
        timer.Start();

        return active;
    }

    private static async Task FadeInWindow(Window window)
    {
        // Adding 0.1 ten times gives 0.9999999999999999, so the loop runs 11 steps from 0 up to
        // just under 1.
        for (var opacity = 0.0; opacity <= 1.0; opacity += 0.1)
        {
            window.Opacity = opacity;
            await Task.Delay(17); // ~60 FPS
        }
    }

    private static async Task CloseWithFadeOut(Window window, CancellationToken cancel)
    {
        for (var opacity = 1.0; opacity >= 0.0; opacity -= 0.1)
        {
            // Checked before every step and again before Close, so an update arriving mid-fade
            // leaves the window open.
            if (cancel.IsCancellationRequested)
            {
                return;
            }

            window.Opacity = opacity;
            await Task.Delay(17); // ~60 FPS
        }

        if (cancel.IsCancellationRequested)
        {
            return;
        }

        window.Close();
    }

    /// <summary>
    /// These wrappers only preset the icon. Only ShowError passes through the id, dismissal
    /// callback and counts.
    /// </summary>
    public static void ShowSuccess(string title, string message, int displayDuration = 8)
    {
        ShowNotification(title, message, "✓", displayDuration);
    }

    public static void ShowError(
        string title,
        string message,
        int displayDuration = 8,
        string? notificationId = null,
        Action? onUserDismissed = null,
        int occurrenceCount = 1,
        int totalCount = 1)
    {
        ShowNotification(title, message, "❌", displayDuration, notificationId, onUserDismissed, occurrenceCount, totalCount);
    }

    public static void ShowWarning(string title, string message, int displayDuration = 8)
    {
        ShowNotification(title, message, "⚠️", displayDuration);
    }

    public static void ShowInfo(string title, string message, int displayDuration = 8)
    {
        ShowNotification(title, message, "ℹ️", displayDuration);
    }
}
