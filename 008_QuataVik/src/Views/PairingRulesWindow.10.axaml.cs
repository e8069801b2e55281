/*
 * Builds, in code, one row of a folder tree: a five-column grid whose children all take their
 * values from bindings to the row's DataContext. Column 0 is shared by an expand toggle for
 * folders and a plain glyph for other entries, and IsFolder decides which one shows. The next
 * columns show the name, the size text, a segmented preview and a coloured status. The toggle
 * writes its state back to the item, and the item supplies the row's indent.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace QuataVik.Views;

public partial class PairingRulesWindow : Avalonia.Controls.Window
{
    /// <summary>
    /// Each call returns a new grid with no DataContext of its own, so every binding below resolves
    /// against whatever DataContext the row inherits where it is placed.
    /// </summary>
    private static Control BuildRuleRow()
    {
        // Column 0 stays at 24 pixels so toggles and glyphs line up from row to row. The other
        // columns size to their content, and the MinWidth on each cell keeps them roughly aligned
        // across separate row grids.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(24, GridUnitType.Pixel)),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        // Indent becomes the grid's whole margin, so the item's nesting depth shifts the entire
        // row.
        grid.Bind(Layoutable.MarginProperty, new Binding("Indent"));

        var toggle = new ToggleButton();
        Grid.SetColumn(toggle, 0);
        toggle.Classes.Add("treeToggle");
        toggle.Bind(Visual.IsVisibleProperty, new Binding("IsFolder"));
        // TwoWay lets a click set IsExpanded on the item instead of only reflecting it.
        toggle.Bind(ToggleButton.IsCheckedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay });
        toggle.Bind(ContentControl.ContentProperty, new Binding("Glyph"));
        ToolTip.SetTip(toggle, "Expand or collapse this folder");
        grid.Children.Add(toggle);

        var glyph = new TextBlock
        {
            FontSize = 11,
            Foreground = new ImmutableSolidColorBrush(0xFFB0B0B0),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(glyph, 0);
        glyph.Bind(TextBlock.TextProperty, new Binding("Glyph"));
        // The "!" negates IsFolder, so the glyph shows only in rows where the toggle is hidden.
        glyph.Bind(Visual.IsVisibleProperty, new Binding("!IsFolder"));
        grid.Children.Add(glyph);

        var name = new TextBlock
        {
            FontSize = 11,
            FontFamily = new FontFamily("Menlo, Consolas, monospace"),
            VerticalAlignment = VerticalAlignment.Center,
            MinWidth = 220
        };
        Grid.SetColumn(name, 1);
        name.Bind(TextBlock.TextProperty, new Binding("Name"));
        // The cell shows the short Name, and hovering over it shows the full path.
        name.Bind(ToolTip.TipProperty, new Binding("FullPath"));
        grid.Children.Add(name);

        var size = new TextBlock
        {
            Foreground = new ImmutableSolidColorBrush(0xFFA8B0BC),
            FontSize = 11,
            FontFamily = new FontFamily("Menlo, Consolas, monospace"),
            TextAlignment = TextAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(8, 0, 0, 0),
            MinWidth = 72
        };
        Grid.SetColumn(size, 2);
        size.Bind(TextBlock.TextProperty, new Binding("SizeText"));
        size.Bind(ToolTip.TipProperty, new Binding("SizeText"));
        grid.Children.Add(size);

        var preview = new SegmentTextBlock
        {
            Foreground = new ImmutableSolidColorBrush(0xFFC8C8D2),
            FontSize = 11,
            FontFamily = new FontFamily("Menlo, Consolas, monospace"),
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(8, 0, 0, 0),
            MinWidth = 320
        };
        Grid.SetColumn(preview, 3);
        preview.Bind(SegmentTextBlock.SegmentsProperty, new Binding("Segments"));
        // The cell draws the styled Segments, and its tooltip gives PreviewText as plain text.
        preview.Bind(ToolTip.TipProperty, new Binding("PreviewText"));
        grid.Children.Add(preview);

        var status = new TextBlock
        {
            FontSize = 10,
            FontWeight = FontWeight.Bold,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(8, 0, 0, 0),
            MinWidth = 90
        };
        Grid.SetColumn(status, 4);
        status.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        // The item supplies the colour along with the text, so each status can carry its own
        // brush.
        status.Bind(TextBlock.ForegroundProperty, new Binding("StatusBrush"));
        status.Bind(ToolTip.TipProperty, new Binding("StatusTooltip"));
        grid.Children.Add(status);

        return grid;
    }
}
