/*
 * Turns an expanded flag into one of two one-character strings and back. Both directions throw
 * ArgumentException when given the wrong type.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace ZenbeTra.Converters
{
    public class BoolToExpandFontCharConverter : IValueConverter
    {
        private const string ExpandedChar = "p";

        private const string NotExpandedChar = "m";

        #region IValueConverter Implementation

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // false gives "m" and true gives "p". Null or a non-bool throws rather than falling
            // back to a default.
            if (value is bool b)
            {
                if (b == false)
                {
                    return NotExpandedChar;
                }

                return ExpandedChar;
            }

            throw new ArgumentException($"{nameof(value)} must be a bool.", nameof(value));
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string s)
            {
                // Only the exact expanded string maps back to true. "m" and any other string give
                // false.
                return s == ExpandedChar;
            }

            throw new ArgumentException($"{nameof(value)} must be a string.", nameof(value));
        }

        #endregion
    }
}
