using System;
using System.Globalization;
using Avalonia.Data.Converters;
using ZenbeTra.Cryptography;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// Shows a CryptoString as plain text in a text box and keeps what is typed encrypted.
    /// </summary>
    public class CryptoStringToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (value as CryptoString)?.ToString() ?? string.Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => new CryptoString(value as string ?? string.Empty);
    }
}
