using Avalonia.Controls;

namespace ZenbeTra.Controls.Helper;

public static class GridExtensions
{
    /// <summary>
    /// Gives the grid <paramref name="size"/> equal columns and <paramref name="rows"/> equal rows
    /// (GridOverlay's and VideoGrid's layouts; as many rows as columns but for eight by two).
    /// </summary>
    public static void Split(this Grid grid, int size, int rows)
    {
        grid.RowDefinitions.Clear();
        grid.ColumnDefinitions.Clear();
        for (var i = 0; i < size; i++)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Star));
        }
        for (var i = 0; i < rows; i++)
        {
            grid.RowDefinitions.Add(new RowDefinition(1, GridUnitType.Star));
        }
    }
}
