using System;
using System.Globalization;
using Avalonia.Data.Converters;
using ZenbeTra.Models;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// Dragging a tile is allowed unless the PTZ panel is shown (the value, the grid's ShowPTZ) and
    /// the tile given as parameter is under PTZ control (its CurrentVisualization.IsPTZActive).
    /// </summary>
    public class PtzAndDragConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not true)
                return true;

            var visualization = parameter?.GetType().GetProperty("CurrentVisualization")?.GetValue(parameter) as Visualization;
            return visualization?.IsPTZActive != true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
