/*
 * A one-way Avalonia binding converter that joins a string sequence with ", "; for example, ["a",
 * "b"] becomes "a, b". Any other value or target type produces a binding error notification.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace obveLin.Util;

public class StringListToCommaSeparatedStringConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is IEnumerable<string> enumerable && targetType.IsAssignableTo(typeof(string)))
            return string.Join(", ", enumerable);
        // returning UnsetValueType.Instance doesn't work, because of https://github.com/AvaloniaUI/Avalonia/issues/17657
        return new BindingNotification(new InvalidCastException(), BindingErrorType.Error);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
