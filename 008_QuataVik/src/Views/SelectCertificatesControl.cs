using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using QuataVik.Models;

namespace QuataVik.Views;

/// <summary>List of the loaded signing certificates to choose from, with the remember option.</summary>
public sealed class SelectCertificatesControl : UserControl
{
    public SelectCertificatesControl()
    {
        var list = new ListBox
        {
            MaxHeight = 240,
            [!ItemsControl.ItemsSourceProperty] = new Binding("CertificateSelect.Items"),
            [!SelectingItemsControl.SelectedItemProperty] = new Binding("CertificateSelect.SelectedItem") { Mode = BindingMode.TwoWay },
            ItemTemplate = new FuncDataTemplate<LoadedCertificate>((certificate, _) => new TextBlock { Text = certificate?.ToString() }),
        };
        var remember = new CheckBox
        {
            [!ContentControl.ContentProperty] = new Binding("CertificateSelect.RememberSelectionLabel"),
            [!ToggleButton.IsCheckedProperty] = new Binding("CertificateSelect.RememberSelection") { Mode = BindingMode.TwoWay },
        };
        var panel = new StackPanel { Margin = new Avalonia.Thickness(12, 4), Spacing = 4 };
        panel.Children.Add(list);
        panel.Children.Add(remember);
        Content = panel;
    }
}
