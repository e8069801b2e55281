/*
 * Maps an AccessType account status to one of four shared brushes for display, and maps those same
 * brush objects back to the status. The static brushes are built once from
 * ZenbeTra.Core.Constants.Colors at full opacity. Convert hands out these exact objects, which is
 * what lets ConvertBack recognise them with ==. Any value that is not one of the three listed
 * statuses gets the invalid brush.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using ZenbeTra.Models;
using Colors = ZenbeTra.Core.Constants.Colors;

namespace ZenbeTra.Converters
{
    public class AccountStatusToColorConverter : IValueConverter
    {
        /// <summary>
        /// These are public mutable statics, so reassigning one changes both the brush Convert
        /// returns and the brush ConvertBack matches against.
        /// </summary>
        public static SolidColorBrush AccountConnected = new SolidColorBrush(Colors.AccountConnected, 1);
        public static SolidColorBrush AccountLimited = new SolidColorBrush(Colors.AccountLimited, 1);
        public static SolidColorBrush AccountLocal = new SolidColorBrush(Colors.AccountLocal, 1);
        public static SolidColorBrush AccountInvalid = new SolidColorBrush(Colors.AccountError, 1);

        #region IValueConverter Implementation

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is AccessType accountStatus)
            {
                switch (accountStatus)
                {
                    case AccessType.Connected:
                        return AccountConnected;
                    case AccessType.Limited:
                        return AccountLimited;
                    case AccessType.Local:
                        return AccountLocal;
                }
            }

            return AccountInvalid;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SolidColorBrush brush)
            {
                // The == checks are built to match the instances Convert returned. Other brushes,
                // and non-brush values, fall through to the -1 cast below.
                if (brush == AccountConnected)
                {
                    return AccessType.Connected;
                }
                if (brush == AccountLimited)
                {
                    return AccessType.Limited;
                }
                if (brush == AccountLocal)
                {
                    return AccessType.Local;
                }
            }

            return (AccessType)(-1);
        }

        #endregion
    }
}
