/*
 * Maps a read flag to a row background: unread (false) gets a fixed light brush parsed from a hex
 * colour, while read, null or non-bool values fall back to white.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace obveLin.Converters
{
    public class BoolToBackgroundConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is bool isRead)
            {
                // The brush is created on every call, not cached.
                return !isRead ? new SolidColorBrush(Color.Parse("#F5F8FF")) : Brushes.White;
            }
            return Brushes.White;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
