using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// Picks one of two texts by a bool: the parameter is { text when true, text when false }.
    /// </summary>
    public class ReturnsStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is not object[] { Length: 2 } texts)
                return value?.ToString();

            return value is true ? texts[0] : texts[1];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
