/*
 * Maps a recorded file type to a one-letter marker for display.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using ZenbeTra.Models.Enums;
using System;
using System.Globalization;

namespace ZenbeTra.Converters
{
    public class FileTypeToCharConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is FileType type)
            {
                // EventFile gives "E" and ContinuousFile gives "W". UNKNOWN, any other member and
                // any non-FileType value come back as the original value wrapped in a binding
                // notification, and ConvertBack does the same with whatever it receives.
                switch (type)
                {
                    case FileType.UNKNOWN:
                        return new BindingNotification(value);
                    case FileType.EventFile:
                        return "E";
                    case FileType.ContinuousFile:
                        return "W";
                    default: 
                        return new BindingNotification(value);
                }
            }
            return new BindingNotification(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new BindingNotification(value);
        }
    }
}
