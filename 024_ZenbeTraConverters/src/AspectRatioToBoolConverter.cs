/*
 * Lets each option bound to a shared AspectRatio property show as checked when it equals the
 * option passed as the converter parameter, and writes that option back when it is checked.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Converters
{
    public class AspectRatioToBoolConverter : IValueConverter
    {
        #region IValueConverter Implementation

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is AspectRatio aspectRatio)
            {
                if (parameter is AspectRatio item)
                {
                    // Example: value FullScreen with parameter FullScreen gives true. Any other
                    // parameter, or a parameter that is not an AspectRatio, gives false.
                    return aspectRatio == item;
                }
            }

            return false;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool onOff)
            {
                if (parameter is AspectRatio item)
                {
                    if (onOff)
                    {
                        return item;
                    }
                }
            }

            // Unchecking (false), a non-bool value or a missing parameter all write FullScreen
            // back, not the previous setting.
            return AspectRatio.FullScreen;
        }

        #endregion
    }
}
