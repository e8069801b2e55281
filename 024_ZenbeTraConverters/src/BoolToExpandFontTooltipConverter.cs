/*
 * Chooses the maximize or minimize tooltip text for an expanded flag through the Localizer, and
 * maps that text back to the flag.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using ZenbeTra.Localization;

namespace ZenbeTra.Converters
{
    public class BoolToExpandFontTooltipConverter : IValueConverter
    {
        #region IValueConverter Implementation

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
            {
                if (b == false)
                {
                    // A collapsed item offers maximize and an expanded one offers minimize. The
                    // lookup runs on each call, so the text follows the Localizer's current
                    // strings.
                    return Localizer.Instance["Tooltip.Maximize"];
                }

                return Localizer.Instance["Tooltip.Minimize"];
            }

            throw new ArgumentException($"{nameof(value)} must be a bool.", nameof(value));
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string s)
            {
                // The value is matched against the current minimize text. Any other string,
                // including the maximize text, gives false.
                return s == Localizer.Instance["Tooltip.Minimize"];
            }

            throw new ArgumentException($"{nameof(value)} must be a string.", nameof(value));
        }

        #endregion
    }
}
