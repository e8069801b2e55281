/*
 * Turns a grid cell count into a top-left margin that shrinks from 8 to 2 as the count rises.
 */
using Avalonia;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace ZenbeTra.Converters
{
    public class MarginConverter : IValueConverter
    {
        /// <summary>
        /// Right and bottom stay 0 in both bounds and in every computed margin.
        /// </summary>
        private readonly Thickness minMargin = new Thickness(2, 2, 0, 0);
        private readonly Thickness maxMargin = new Thickness(8, 8, 0, 0);

        /// <summary>
        /// Maps a grid cell count to a margin between maxMargin (one cell) and minMargin (64 cells).
        /// </summary>
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not int count || count < 1)
                return maxMargin;

            // Counts above 64 are clamped, so 100 is treated as 64 and gets 2,2. A count of 16
            // gives factor 1 - 3/7 = 4/7, so left and top are 2 + 6 * 4/7, about 5.43.
            double factor = GetFactor(Math.Min(count, 64));
            return new Thickness(
                minMargin.Left + (maxMargin.Left - minMargin.Left) * factor,
                minMargin.Top + (maxMargin.Top - minMargin.Top) * factor,
                0, 0);
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            throw new NotImplementedException();

        private double GetFactor(int input)
        {
            // Inverse of the square-root scale: 1 gives 1 and 64 gives 0.
            return 1 - (Math.Sqrt(input) - 1) / (Math.Sqrt(64) - 1);
        }
    }
}
