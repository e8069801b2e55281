/*
 * Displays a value as nine digits in three space-separated groups and strips the spaces again when
 * converting back.
 */
using Avalonia.Data.Converters;
using System;
using System.Linq;
using System.Globalization;

namespace TA.Ui.Window.TxCollect.Converters;

public class StringToFormattedNumberConverter : IValueConverter
{
    private const int MaxDigitsNumber = 9;
    private const char DefaultChar = '0';

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var str = value?.ToString() ?? string.Empty;
        str = str.Trim();

        if (!string.IsNullOrWhiteSpace(str))
        {
            str = new string(str.Where(char.IsDigit).ToArray());
        }

        // Example: "12a345" keeps "12345", pads to "000012345" and shows "000 012 345"; PadLeft
        // never truncates, so for "1234567890" only the first nine digits appear.
        str = str.PadLeft(MaxDigitsNumber, DefaultChar);

        return $"{str.Substring(0, 3)} {str.Substring(3, 3)} {str.Substring(6, 3)}";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null value converts back to nine zeros.
        return value?.ToString()?.Replace(" ", string.Empty) ?? new string(DefaultChar, MaxDigitsNumber);
    }
}
