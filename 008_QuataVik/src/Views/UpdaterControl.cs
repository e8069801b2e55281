using Avalonia.Controls;
using Avalonia.Data;

namespace QuataVik.Views;

/// <summary>Progress of a running update: its status, version, progress bar and time left.</summary>
public sealed class UpdaterControl : UserControl
{
    public UpdaterControl()
    {
        var panel = new StackPanel { Margin = new Avalonia.Thickness(12, 4), Spacing = 4 };
        panel.Children.Add(new TextBlock { [!TextBlock.TextProperty] = new Binding("UpdateStatus") });
        panel.Children.Add(new TextBlock { [!TextBlock.TextProperty] = new Binding("UpdateVersionText") });
        panel.Children.Add(new ProgressBar
        {
            Minimum = 0,
            Maximum = 100,
            [!ProgressBar.ValueProperty] = new Binding("ProgressBarValue"),
            [!ProgressBar.IsIndeterminateProperty] = new Binding("IsUpdateIndeterminate"),
        });
        panel.Children.Add(new TextBlock { [!TextBlock.TextProperty] = new Binding("UpdateProgressText") });
        panel.Children.Add(new TextBlock { [!TextBlock.TextProperty] = new Binding("UpdateEtaText") });
        Content = panel;
    }
}
