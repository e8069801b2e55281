/*
 * Shows an error in a window whose data context is a CustomErrorDialogModel, built from an
 * exception with an optional recovery action or from prepared summary and detail text. With
 * details, the window gets a fixed 300-unit height; without, it fits its content height. A given
 * recovery action is wrapped so that running it also closes the window.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using obveLin.Util;
using obveLin.ViewModels;
using System;

namespace obveLin.Views;

public partial class CustomErrorDialog : Window
{
    public CustomErrorDialog()
    {
        InitializeComponent();
    }

    public CustomErrorDialog(string title, Exception e, RecoveryOption? recovery = null)
    {
        InitializeComponent();

        Title = title;

        if (recovery != null)
        {
            // Copying the value first lets the new lambda call the caller's action rather than
            // itself.
            var r = recovery.Value;
            recovery = new(() =>
            {
                r.Action();
                Close();
            }, r.Title);
        }

        DataContext = new CustomErrorDialogModel(e, recovery);

        var model = DataContext as CustomErrorDialogModel;
        if (model != null)
        {
            UpdateHeight(model.HasDetails);
        }
    }

    public CustomErrorDialog(string title, string summary, string fullDetails, bool hasDetails)
    {
        InitializeComponent();
        Title = title;
        DataContext = new CustomErrorDialogModel(summary, fullDetails, hasDetails);
        UpdateHeight(hasDetails);
    }

    private void UpdateHeight(bool hasDetails)
    {
        if (hasDetails)
        {
            SizeToContent = SizeToContent.Manual;
            Height = 300;
            MinHeight = 300;
        }
        else
        {
            SizeToContent = SizeToContent.Height;
            // NaN clears any explicit height so SizeToContent.Height can size the window.
            Height = double.NaN;
            MinHeight = 0;
        }
    }

    /// <summary>
    /// Routed-event signature so it can serve as a handler; both arguments are ignored.
    /// </summary>
    public void Close(object? a, RoutedEventArgs _)
    {
        Close();
    }
}
