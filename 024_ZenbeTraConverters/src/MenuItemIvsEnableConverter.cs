/*
 * Combines several bound booleans into one enabled state: Convert takes three, four or five
 * values, ANDs them when every one is a bool, and otherwise yields false, with each result wrapped
 * in a BindingNotification.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ZenbeTra.Converters
{
    public class MenuItemIvsEnableConverter : IMultiValueConverter
    {
        public object? Convert(IList<object?>? values, Type targetType, object? parameter, CultureInfo culture)
        {
            // A value that is not a bool, such as an unresolved binding, fails its count's check,
            // so the call falls through to the false branch.
            if (values != null && values.Any() && values.Count == 3
                && values[0] is bool first
                && values[1] is bool second
                && values[2] is bool third)
            {
                return new BindingNotification(first & second & third);
            }
            else if (values != null && values.Any() && values.Count == 4
                && values[0] is bool first4
                && values[1] is bool second4
                && values[2] is bool third4
                && values[3] is bool fourth4)
            {
                // Example: true, true, false, true gives false; only all-true inputs give true.
                return new BindingNotification(first4 & second4 & third4 & fourth4);
            }
            else if (values != null && values.Any() && values.Count == 5
                && values[0] is bool first5
                && values[1] is bool second5
                && values[2] is bool third5
                && values[3] is bool fourth5
                && values[4] is bool fifth5)
            {
                return new BindingNotification(first5 & second5 & third5 & fourth5 & fifth5);
            }
            else
            {
                // Null input, or fewer than three or more than five values, also ends here.
                return new BindingNotification(false);
            }
        }
    }
}
