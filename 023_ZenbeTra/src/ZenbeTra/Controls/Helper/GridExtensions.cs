using Avalonia.Controls;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Controls.Helper;

public static class GridExtensions
{
    /// <summary>
    /// The layout's column and row counts: a square layout's value is both, and eight by two is
    /// eight columns over two rows.
    /// </summary>
    public static (int Size, int Rows) Dimensions(this VideoLayout layout)
        => layout == VideoLayout.Grid8X2 ? (8, 2) : ((int)layout, (int)layout);

    /// <summary>
    /// Gives the grid <paramref name="size"/> equal columns and <paramref name="rows"/> equal rows
    /// (GridOverlay's and VideoGrid's layouts).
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
