using System;
using System.Globalization;
using Avalonia.Data.Converters;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// True when the status is not the one given as parameter.
    /// </summary>
    public class ComponentStatusToReverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is ComponentStatus status && parameter is ComponentStatus other && status == other);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
