/*
 * Maps a grid cell count to an integer from 18 down to 10, falling as the square root of the count
 * grows.
 */
using Avalonia.Data.Converters;
using Serilog;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using System;
using System.Globalization;

namespace ZenbeTra.Converters
{
    public class IntRangeConverter : IValueConverter
    {
        private readonly int minValue = 10;
        private readonly int maxValue = 18;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is int intVal)
            {
                // Only these square cell counts are scaled. Any other value, including non-ints,
                // gives maxValue 18.
                if(intVal == 1 || intVal == 4 || intVal == 9 || intVal == 16 || intVal == 36 || intVal == 64)
                {
                    double factor = GetFactor(intVal);
                    // The cast truncates: 1 gives 18, 4 gives 16 (18 - 8/7), 16 gives 14 (about
                    // 14.57) and 64 gives 10.
                    return (int)(maxValue - (maxValue - minValue) * factor);
                }
            }
            return maxValue;
        }        

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private double GetFactor(int input)
        {
            // Scales a square root in the range 1 to 8 onto 0 to 1, so 9 gives (3 - 1) / 7 = 2/7.
            return (Math.Sqrt(input) - 1) / (Math.Sqrt(64) - 1);
        }        
    }
}
