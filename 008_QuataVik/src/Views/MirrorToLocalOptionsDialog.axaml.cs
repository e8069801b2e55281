/*
 * Collects two yes/no choices from a window and returns them to the caller. The constructor looks
 * up four named controls and throws if any is missing. OK copies both check states into the
 * properties and closes with true. Cancel closes with false and leaves both properties at their
 * default of false.
 */
using System;
using Avalonia.Controls;
using Avalonia.Interactivity;
using QuataVik.Services.UI;

namespace QuataVik.Views;

public partial class MirrorToLocalOptionsDialog : Window
{
    /// <summary>
    /// Set only by the OK handler, so it stays false after Cancel or after the window is closed any
    /// other way.
    /// </summary>
    public bool Overwrite { get; private set; }
    public bool RemoveExtraneous { get; private set; }

    public MirrorToLocalOptionsDialog()
    {
        InitializeComponent();

        // The null-coalescing throw catches a resolver that returns null. It fails construction
        // early rather than later when the Click handlers run.
        var okButton = LegacyUiControlResolver.Required<Button>(this, "OkButton")
            ?? throw new InvalidOperationException("Missing required control 'OkButton'.");
        var cancelButton = LegacyUiControlResolver.Required<Button>(this, "CancelButton")
            ?? throw new InvalidOperationException("Missing required control 'CancelButton'.");
        var overwriteCheck = LegacyUiControlResolver.Required<CheckBox>(this, "OverwriteCheck")
            ?? throw new InvalidOperationException("Missing required control 'OverwriteCheck'.");
        var removeExtraneousCheck = LegacyUiControlResolver.Required<CheckBox>(this, "RemoveExtraneousCheck")
            ?? throw new InvalidOperationException("Missing required control 'RemoveExtraneousCheck'.");

        okButton.Click += (_, _) =>
        {
            // A null (indeterminate) check state counts as false.
            Overwrite = overwriteCheck.IsChecked ?? false;
            RemoveExtraneous = removeExtraneousCheck.IsChecked ?? false;
            Close(true);
        };

        cancelButton.Click += (_, _) => Close(false);
    }
}
