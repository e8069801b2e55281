using Avalonia;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// Holds the margin limits and a scale factor for grid layouts.
    /// </summary>
    public class MarginConverter : IValueConverter
    {
        private readonly Thickness minMargin = new Thickness(2, 2, 0, 0);
        private readonly Thickness maxMargin = new Thickness(8, 8, 0, 0);

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            throw new NotImplementedException();

        private double GetFactor(int input)
        {
            // The inverse of the range factor: 1 for a single cell down to 0 for 64 cells, e.g. 16
            // gives 4/7.
            return 1 - (Math.Sqrt(input) - 1) / (Math.Sqrt(64) - 1);
        }
    }
}
