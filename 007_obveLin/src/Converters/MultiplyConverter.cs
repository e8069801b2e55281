using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace obveLin.Converters;

public class MultiplyConverter : IValueConverter
{
    public object Convert(object? a, Type targetType, object? b, CultureInfo culture)
    {
        if (targetType.IsAssignableTo(typeof(double)))
        {
            var multiplicand = System.Convert.ToDouble(a, CultureInfo.InvariantCulture);
            var multiplier = System.Convert.ToDouble(b, CultureInfo.InvariantCulture);
            return multiplicand * multiplier;
        }

        // Returned for non-double targets, so the binding shows an error instead of failing
        // silently.
        return new BindingNotification(new InvalidCastException(), BindingErrorType.Error);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
