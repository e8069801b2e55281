using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// For BindClass: the style class is set while the bound flag is true; null or any other
    /// value removes it.
    /// </summary>
    public class StyleClassCheckBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
