using Avalonia.Controls;
using Avalonia.Interactivity;

namespace obveLin.Views;

public partial class ExitConfirmationDialog : Window
{
    /// <summary>
    /// Stays false unless the quit handler runs, so closing the window by any other means reads as
    /// not confirmed.
    /// </summary>
    public bool Confirmed { get; private set; }
    /// <summary>
    /// A null or indeterminate checkbox state counts as false.
    /// </summary>
    public bool DontAskAgain => DontAskCheckBox.IsChecked == true;

    public ExitConfirmationDialog()
    {
        InitializeComponent();
    }

    private void OnCancel(object? sender, RoutedEventArgs e)
    {
        Confirmed = false;
        Close();
    }

    private void OnQuit(object? sender, RoutedEventArgs e)
    {
        // Set before Close so the caller sees the result once the dialog closes.
        Confirmed = true;
        Close();
    }
}
