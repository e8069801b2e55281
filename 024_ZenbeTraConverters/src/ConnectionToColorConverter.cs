/*
 * Maps a Connection state to one of six shared brushes and maps four of them back. The brushes are
 * created once from ZenbeTra.Core.Constants.Colors at full opacity. Convert returns these exact
 * instances, and ConvertBack compares against them with ==. The round trip loses information: the
 * offline and error brushes both come back as Disconnected.
 */
using System;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using ZenbeTra.Models.Enums;
using Colors = ZenbeTra.Core.Constants.Colors;

namespace ZenbeTra.Converters
{
    public class ConnectionToColorConverter : IValueConverter
    {
        /// <summary>
        /// These are public mutable statics, so replacing one changes both what Convert hands out
        /// and what ConvertBack recognises.
        /// </summary>
        public static SolidColorBrush ConnectionDirect = new SolidColorBrush(Colors.ConnectionDirect, 1);
        public static SolidColorBrush ConnectionP2P = new SolidColorBrush(Colors.ConnectionP2P, 1);
        public static SolidColorBrush ConnectionRelay = new SolidColorBrush(Colors.ConnectionRelay, 1);
        public static SolidColorBrush ConnectionConnecting = new SolidColorBrush(Colors.ConnectionConnecting, 1);
        public static SolidColorBrush ConnectionOffline = new SolidColorBrush(Colors.ConnectionOffline, 1);
        public static SolidColorBrush ConnectionError = new SolidColorBrush(Colors.ConnectionError, 1);

        #region IValueConverter Implementation

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Connection connection)
            {
                switch (connection)
                {
                    case Connection.Connecting:
                        return ConnectionConnecting;
                    case Connection.Disconnected:
                        return ConnectionOffline;
                    case Connection.Direct:
                        return ConnectionDirect;
                    case Connection.P2P:
                        return ConnectionP2P;
                    case Connection.Relay:
                        return ConnectionRelay;
                }
            }

            // A Connection value without a case here, or a value of another type or null, gets the
            // error brush.
            return ConnectionError;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SolidColorBrush brush)
            {
                // The checks are built to match the instances Convert returned, so a separately
                // created brush of the same colour does not match.
                if (brush == ConnectionDirect)
                {
                    return Connection.Direct;
                }
                if (brush == ConnectionP2P)
                {
                    return Connection.P2P;
                }
                if (brush == ConnectionRelay)
                {
                    return Connection.Relay;
                }
                if (brush == ConnectionConnecting)
                {
                    return Connection.Connecting;
                }
            }

            // This is reached for ConnectionOffline, ConnectionError, any other brush and any
            // non-brush value. As a result, the brush from a failed conversion reads back as
            // Disconnected.
            return Connection.Disconnected;
        }

        #endregion
    }
}
