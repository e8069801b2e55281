/*
 * A generic two-way converter between an enum property and a checked state, used with one control
 * per enum member and the member given as the parameter.
 */
using Avalonia.Data.Converters;
using ZenbeTra.Cryptography;
using System;
using System.Globalization;

namespace ZenbeTra.Converters
{
    public class EnumConverter<T>:IValueConverter where T : Enum
    {
        /// <summary>
        /// Holds the last value that matched a parameter. It is shared by every binding that uses
        /// this converter instance and starts as the enum's default.
        /// </summary>
        T _pastValue;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is T enumValue)
            {
                if(parameter is T buttonValue)
                {
                    if(enumValue.CompareTo(buttonValue) == 0)
                    {
                        _pastValue = enumValue;
                        return true;
                    }
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool newValue)
            {
                if (parameter is T enumValue)
                {
                    if (newValue)
                    {
                        return enumValue;
                    }
                }
            }
            // Unchecking, a non-bool value or a wrong parameter all write back the remembered
            // value, so the property stays at its last matched member.
            return _pastValue;
        }
    }
}
