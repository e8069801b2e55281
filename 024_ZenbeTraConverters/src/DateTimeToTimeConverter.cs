/*
 * Formats a DateTime or a TimeSpan as hours, minutes and seconds text for display.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using ZenbeTra.Converters.Exceptions;

namespace ZenbeTra.Converters
{
    public class DateTimeToTimeConverter : IValueConverter
    {
        #region IValueConverter Implementation

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dt)
            {
                // This uses the 24-hour clock. No culture is passed, so ':' becomes the current
                // culture's time separator.
                return dt.ToString("HH:mm:ss");
            } 

            if (value is TimeSpan ts)
            {
                // The escaped colons are literal, and days are dropped: 1.02:03:04 becomes
                // 02:03:04.
                return ts.ToString("hh\\:mm\\:ss", culture);
            }

            // Any other type, including null, throws.
            throw new InvalidConversionException(typeof(TimeSpan));
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotImplementedException();
        }

        #endregion
    }
}
