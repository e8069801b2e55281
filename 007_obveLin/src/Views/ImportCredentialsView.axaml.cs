using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace obveLin.Views;

public partial class ImportCredentialsView : UserControl
{
    public ImportCredentialsView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void OptionSelectionComboBox_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // remove selection highlight, so it doesn't look like the selections are persistent options
        if (sender is ComboBox comboBox)
        {
            // Setting null fires SelectionChanged again; that pass sets null again, which changes
            // nothing, so the handler stops.
            comboBox.SelectedItem = null;
            // Stops the event bubbling to parent controls.
            e.Handled = true;
        }
    }
}
