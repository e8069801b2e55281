/*
 * A one-way Avalonia binding converter that puts the string binding parameter in front of the
 * bound string; for example, parameter "ID: " with value "7" gives "ID: 7". A missing or
 * non-string value or parameter yields a binding error.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace obveLin.Util;

public class TextPrependConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string sourceText && parameter is string prependText &&
            targetType.IsAssignableTo(typeof(string)))
            return prependText + sourceText;
        // returning UnsetValueType.Instance doesn't work, because of https://github.com/AvaloniaUI/Avalonia/issues/17657
        return new BindingNotification(new InvalidCastException(), BindingErrorType.Error);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
