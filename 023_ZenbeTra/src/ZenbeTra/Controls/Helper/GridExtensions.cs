using Avalonia.Controls;

namespace ZenbeTra.Controls.Helper;

public static class GridExtensions
{
    /// <summary>
    /// Gives the grid <paramref name="size"/> equal rows and as many equal columns (GridOverlay's
    /// and VideoGrid's square layouts).
    /// </summary>
    public static void Split(this Grid grid, int size)
    {
        grid.RowDefinitions.Clear();
        grid.ColumnDefinitions.Clear();
        for (var i = 0; i < size; i++)
        {
            grid.RowDefinitions.Add(new RowDefinition(1, GridUnitType.Star));
            grid.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Star));
        }
    }
}
