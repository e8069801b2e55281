using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// True when the bound enum value has the name given as parameter (as text or as enum value),
    /// so bindings written in code or XAML can pass "SearchingVideo" or ComponentStatus.SearchingVideo.
    /// </summary>
    public class EnumEqualsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Enum && parameter != null && string.Equals(value.ToString(), parameter.ToString(), StringComparison.Ordinal);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
