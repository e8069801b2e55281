/*
 * Compares a bound integer with the converter parameter read as text, and reports equality wrapped
 * in a binding notification.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace ZenbeTra.Converters
{
    public class EqualityComparisonConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int intValue)
            {
                // A null parameter becomes empty text, which fails to parse and gives false. Value
                // 3 with parameter "3" gives true, and "03" also gives true because TryParse
                // accepts leading zeros.
                var parameterText = parameter == null ? "" : parameter.ToString();
                if (parameterText == null) parameterText = "";
                if (int.TryParse(parameterText, out int bindingPropValue))
                {
                    return new BindingNotification(intValue == bindingPropValue);
                }
            }
            return new BindingNotification(false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack wraps the incoming value unchanged.
            return new BindingNotification(value);
        }
    }
}
