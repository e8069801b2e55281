/*
 * Code-behind for the import credentials view, which loads its XAML layout and builds a styled
 * Remove button for extra-option rows.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace obveLin.Views;

public partial class ImportCredentialsView : UserControl
{
    public ImportCredentialsView()
    {
        InitializeComponent();
    }

    private Button CreateRemoveExtraOptionButton()
    {
        var removeButton = new Button { Content = "Remove" };
        // The command is taken from the named grid's DataContext rather than the button's row
        // item.
        removeButton.Bind(Button.CommandProperty, new Binding("DataContext.RemoveExtraOptionCommand")
        {
            Source = this.FindControl<DataGrid>("ExtraOptionsDataGrid")
        });
        // A pathless binding passes the button's own DataContext, the row item, as the command
        // parameter.
        removeButton.Bind(Button.CommandParameterProperty, new Binding());
        removeButton.Classes.Add("dangerous");
        // The border brush changes only when the resource exists; a non-brush value would set it
        // to null through the as cast.
        if (this.TryFindResource("TalnelinBorderColor", out var borderBrush))
        {
            removeButton.BorderBrush = borderBrush as IBrush;
        }
        return removeButton;
    }
}
