/*
 * Shows a message in a dialog that closes via its OK button, Enter or Escape, and can optionally
 * close itself shortly after opening. With auto-close on, opening starts a DispatcherTimer and
 * closing tears it down. The tick handler also detaches and clears the timer before closing, so
 * whichever comes first, tick or close, leaves no timer running.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using QuataVik.Services.UI;

namespace QuataVik.Views;

public partial class CheckResultWindow : Window
{
    private readonly bool _autoClose;
    private readonly int _autoCloseDelayMs;
    private DispatcherTimer? _autoCloseTimer;

    public CheckResultWindow() : this(string.Empty)
    {
    }

    public CheckResultWindow(string message) : this(message, autoClose: false, autoCloseDelayMs: 250)
    {
    }

    public CheckResultWindow(string message, bool autoClose, int autoCloseDelayMs = 250)
    {
        InitializeComponent();

        Avalonia.Controls.TextBlock messageText = LegacyUiControlResolver.Required<Avalonia.Controls.TextBlock>(this, "MessageText")
            ?? throw new InvalidOperationException("Missing required control 'MessageText'.");
        Button okButton = LegacyUiControlResolver.Required<Button>(this, "OkButton")
            ?? throw new InvalidOperationException("Missing required control 'OkButton'.");
        _autoClose = autoClose;
        // The delay is clamped to 0–60000 ms, so -5 becomes 0 and 90000 becomes 60000.
        _autoCloseDelayMs = Math.Clamp(autoCloseDelayMs, 0, 60000);
        messageText.Text = message;
        okButton.Click += (_, _) => Close();
        KeyDown += OnKeyDown;
        // Opened and Closed are hooked only when auto-close is requested, so a plain dialog never
        // creates a timer.
        if (_autoClose)
        {
            Opened += OnOpened;
            Closed += OnClosed;
        }
    }

    private void InitializeComponent()
    {
        Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    }

    private void OnWholeWindowPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        BeginMoveDrag(e);
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter || e.Key == Key.Escape)
        {
            Close();
            e.Handled = true;
        }
    }

    private void OnOpened(object? sender, EventArgs e)
    {
        // Stops any earlier timer in case Opened fires again, so only one tick can be pending.
        _autoCloseTimer?.Stop();
        _autoCloseTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(_autoCloseDelayMs)
        };
        _autoCloseTimer.Tick += OnAutoCloseTick;
        _autoCloseTimer.Start();
    }

    private void OnClosed(object? sender, EventArgs e)
    {
        if (_autoCloseTimer is null)
        {
            return;
        }

        _autoCloseTimer.Tick -= OnAutoCloseTick;
        _autoCloseTimer.Stop();
        _autoCloseTimer = null;
    }

    private void OnAutoCloseTick(object? sender, EventArgs e)
    {
        // A null timer means the window already closed or a tick already ran, so there is nothing
        // left to stop or close.
        if (_autoCloseTimer is null)
        {
            return;
        }

        _autoCloseTimer.Tick -= OnAutoCloseTick;
        _autoCloseTimer.Stop();
        _autoCloseTimer = null;
        Close();
    }
}
