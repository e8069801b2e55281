/*
 * Maps either a boolean or a connection state to one of two glyph strings, active or inactive, for
 * a font-icon display.
 */
using Avalonia.Data.Converters;
using ZenbeTra.Models.Enums;
using System;
using System.Globalization;

namespace ZenbeTra.Converters
{
    public class DeviceTypeToFontIconChannelConverter : IValueConverter
    {
        string channelActive = "@";
        string channelInactive = "#";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A bool maps directly: true gives the active glyph and false the inactive one.
            if (value is bool IPC)
            {
                if (IPC is false)
                {
                    return channelInactive;
                }
                else
                {
                    return channelActive;
                }
            }
            else if (value is Connection connection)
            {
                // OFFLINE and ERROR show inactive, while DVR, IPC and RTSP show active. Any other
                // connection value, and any value that is neither bool nor Connection, reaches the
                // final inactive return.
                switch (connection)
                {
                    case Connection.OFFLINE:
                        {
                            return channelInactive;
                        }
                    case Connection.ERROR:
                        {
                            return channelInactive;
                        }
                    case Connection.DVR:
                        {
                            return channelActive;
                        }
                    case Connection.IPC:
                        {
                            return channelActive;
                        }
                    case Connection.RTSP:
                        {
                            return channelActive;
                        }
                }
            }
            return channelInactive;
        }


        /// <summary>
        /// Writing back always yields Connection.ERROR, whatever glyph is passed in.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Connection.ERROR;
        }
    }
}
