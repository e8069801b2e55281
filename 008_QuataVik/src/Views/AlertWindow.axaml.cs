/*
 * Code-behind for a simple alert dialog. It loads its markup, wires the required OK button to
 * close the window, and also closes on Escape or Enter.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using QuataVik.Services.UI;

namespace QuataVik.Views;

public partial class AlertWindow : Window
{
    public AlertWindow()
    {
        InitializeComponent();

        var okButton = LegacyUiControlResolver.Required<Button>(this, "OkButton")
            ?? throw new InvalidOperationException("Missing required control 'OkButton'.");
        okButton.Click += (_, _) => Close();

        KeyDown += (s, e) =>
        {
            if (e.Key == Key.Escape || e.Key == Key.Enter)
                Close();
        };
    }
}
