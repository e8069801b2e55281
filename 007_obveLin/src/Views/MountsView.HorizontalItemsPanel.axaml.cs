/*
 * Holds one shared template that lays out items in a horizontal virtualizing stack panel.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Layout;

namespace obveLin.Views;

public partial class MountsView : UserControl
{
    /// <summary>
    /// The factory runs on each build, so every host gets its own new panel.
    /// </summary>
    private static readonly FuncTemplate<Panel?> HorizontalItemsPanel = new(() => new VirtualizingStackPanel
    {
        Orientation = Orientation.Horizontal
    });
}
