/*
 * A dialog window that closes from a routed event handler and, if its view model is busy as it
 * closes, first runs that view model's cancel command.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using obveLin.ViewModels;

namespace obveLin.Views;

public partial class ClearCachesDialog : Window
{
    public ClearCachesDialog()
    {
        InitializeComponent();
    }

    private void OnClose(object? sender, RoutedEventArgs e)
    {
        Close();
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        // A null or differently typed DataContext skips cancelling, and the window still closes.
        if (DataContext is ClearCachesDialogViewModel viewModel && viewModel.IsBusy)
        {
            viewModel.CancelOperationCommand.Execute(null);
        }

        base.OnClosing(e);
    }
}
