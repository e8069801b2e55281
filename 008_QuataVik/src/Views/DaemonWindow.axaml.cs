/*
 * Shows a localized status window for the running service, with buttons that hide it, open a quit
 * confirmation dialog, or open the S3 browser only after a password dialog returns true.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using NLog;

namespace QuataVik.Views;

public partial class DaemonWindow : Window
{
    private static readonly Logger Log = LogManager.GetCurrentClassLogger();

    public DaemonWindow()
    {
        InitializeComponent();

        // Text is assigned after InitializeComponent, since the named controls exist only once it
        // has run.
        Title = Properties.Resources.DAEMON_TITLE;
        LblRunning.Text = Properties.Resources.DAEMON_SERVICE_RUNNING;
        LblHint.Text = Properties.Resources.DAEMON_HINT_TEXT;
        OpenS3BrowserButton.Content = Properties.Resources.DAEMON_BTN_S3_DEBUG;
        HideButton.Content = Properties.Resources.DAEMON_BTN_HIDE;
        QuitButton.Content = Properties.Resources.DAEMON_BTN_QUIT;

        // Hide keeps this window alive, so it can be shown again.
        HideButton.Click += (_, __) => Hide();
        QuitButton.Click += async (_, __) =>
        {
            var confirm = new QuitConfirmWindow();
            await confirm.ShowDialog(this);
        };
        OpenS3BrowserButton.Click += async (_, __) =>
        {
            var pw = new PasswordPromptDialog();
            var ok = await pw.ShowDialog<bool>(this);
            // A false dialog result returns without opening the browser.
            if (!ok) return;

            var window = new S3BrowserWindow();
            await window.ShowDialog(this);
        };
    }
}
