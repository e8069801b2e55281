using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// Negates a bool both ways; a value that is not a bool gives false.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && !b;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && !b;
    }
}
