/*
 * Maps a Connection state to localized tooltip text and back, using the same Localizer resource
 * keys in both directions. A key renamed in one direction must be renamed in the other, or that
 * text will no longer convert back. Text is fetched on each call, so it follows the Localizer's
 * current strings.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using static ZenbeTra.Core.Constants;
using ZenbeTra.Localization;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Converters
{
    public class ConnectionToTooltipConverter : IValueConverter
    {
        #region IValueConverter Implementation

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Connection connection)
            {
                switch (connection)
                {
                    case Connection.Connecting:
                        // This key is spelled Connection.Connecting with a dot, and ConvertBack
                        // uses the same spelling, so the two must change together.
                        return Localizer.Instance["Connection.Connecting"];
                    case Connection.Disconnected:
                        return Localizer.Instance["ConnectionDisconnected"]; ;
                    case Connection.Direct:
                        return Localizer.Instance["ConnectionDirect"]; 
                    case Connection.P2P:
                        return Localizer.Instance["ConnectionP2P"];
                    case Connection.Relay:
                        return Localizer.Instance["ConnectionRelay"];
                }
            }

            return Colors.ConnectionError;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The variable named brush holds the tooltip text here.
            if (value is string brush)
            {
                if (brush == Localizer.Instance["ConnectionDirect"])
                {
                    return Connection.Direct;
                }
                if (brush == Localizer.Instance["ConnectionP2P"])
                {
                    return Connection.P2P;
                }
                if (brush == Localizer.Instance["ConnectionRelay"])
                {
                    return Connection.Relay;
                }
                if (brush == Localizer.Instance["Connection.Connecting"])
                {
                    return Connection.Connecting;
                }
            }

            // The disconnected text, text from another language and any unmatched or non-string
            // value all convert back to Disconnected.
            return Connection.Disconnected;
        }

        #endregion
    }
}
