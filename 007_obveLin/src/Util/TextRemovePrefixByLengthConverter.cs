/*
 * A one-way Avalonia binding converter that drops as many leading characters as the parameter
 * states; for example, "abcdef" with "2" gives "cdef". The parameter must be a string.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace obveLin.Util;

public class TextRemovePrefixByLengthConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string sourceText && parameter is string prependLength && 
            targetType.IsAssignableTo(typeof(string)))
        {
            // A non-numeric parameter throws a FormatException here.
            var startIdx = Int32.Parse(prependLength, CultureInfo.InvariantCulture);
            // A count greater than the text length throws instead of returning an empty string.
            return sourceText[startIdx..];
        }
        // returning UnsetValueType.Instance doesn't work, because of https://github.com/AvaloniaUI/Avalonia/issues/17657
        return new BindingNotification(new InvalidCastException(), BindingErrorType.Error);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
