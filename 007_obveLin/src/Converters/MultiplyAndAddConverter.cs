/*
 * Computes value × multiplier + offset for layout bindings, with both numbers read from the
 * converter parameter. It only produces doubles, and it is one-way only.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace obveLin.Converters;

public class MultiplyAndAddConverter : IValueConverter
{
    public object Convert(object? a, Type targetType, object? b, CultureInfo culture)
    {
        var unit = 0.0;
        var multiplier = 0.0;
        // A "m|u" parameter sets both the multiplier and the offset; for example, "0.5|10" with a
        // value of 200 gives 200 × 0.5 + 10 = 110. A plain "2" sets only the multiplier and keeps
        // the offset at 0.
        if (b is string sb)
        {
            if (sb.Contains("|"))
            {
                var vals = sb.Split('|');
                // Invariant culture keeps "0.5" parsing the same under locales that use a comma as
                // the decimal mark. A parameter that is not numeric throws a FormatException here.
                multiplier = double.Parse(vals[0], CultureInfo.InvariantCulture);
                unit = double.Parse(vals[1], CultureInfo.InvariantCulture);
            }
            else
            {
                multiplier = double.Parse(sb, CultureInfo.InvariantCulture);
            }
        }
        else
        {
            multiplier = System.Convert.ToDouble(a, CultureInfo.InvariantCulture);
        }

        // Any target type that cannot take a double gets a binding error rather than a number.
        if (targetType.IsAssignableTo(typeof(double)))
            return System.Convert.ToDouble(a, CultureInfo.InvariantCulture) * multiplier + unit;

        return new BindingNotification(new InvalidCastException(), BindingErrorType.Error);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
