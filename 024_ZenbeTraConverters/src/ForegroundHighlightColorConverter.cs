/*
 * Picks a foreground brush, either white or a fixed highlight colour, from a bound bool or int and
 * a converter parameter. Three parameter forms are handled: a single int to compare against, a
 * two-element array holding an int and an invert flag, or anything else alongside a bool value.
 * Each highlight result is a newly allocated brush.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace ZenbeTra.Converters
{
    public class ForegroundHighlightColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool enumValue)
            {
                // With a bool value, an int parameter forces white whatever the bool is. Otherwise
                // true highlights and false stays white.
                if (parameter is int value1)
                {
                    return Brushes.White;
                }
                else
                {
                    if (!enumValue)
                        return Brushes.White;
                    else
                        return new SolidColorBrush { Color = new Color(255, 0, 163, 53) };
                }
            }
            if (value is int intValue)
            {
                // An int parameter highlights only the matching value, for example value 2 with
                // parameter 2.
                if (parameter is int value2)
                {
                    if (intValue != value2)
                        return Brushes.White;
                    else
                        return new SolidColorBrush { Color = new Color(255, 0, 163, 53) };
                }
            }

            // This block is reached only when the parameter is not an int, because the block above
            // returns for every int parameter.
            if (value is int intValue2)
            {
                if (parameter is object[] objects)
                {
                    if (objects.Length == 2)
                    {
                        var value1 = objects[0];
                        var value2 = objects[1];
                        if (value1 is int intValue1 && value2 is bool boolValue)
                        {
                            // A true flag inverts the match. With {3, true}, value 3 is white and
                            // any other value is highlighted; with {3, false}, only value 3 is
                            // highlighted.
                            if (boolValue)
                            {
                                if (intValue2 == intValue1)
                                    return Brushes.White;
                                else
                                    return new SolidColorBrush { Color = new Color(255, 0, 163, 53) };
                            }
                            else
                            {
                                if (intValue2 != intValue1)
                                    return Brushes.White;
                                else
                                    return new SolidColorBrush { Color = new Color(255, 0, 163, 53) };
                            }
                        }
                    }
                }
            }
            // Any other combination, including a malformed array, falls back to white.
            return Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new BindingNotification(value);
        }
    }
}
