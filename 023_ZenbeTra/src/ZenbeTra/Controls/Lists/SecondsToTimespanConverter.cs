using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace ZenbeTra.Controls.Lists
{
    /// <summary>
    /// A file's duration in seconds as a time span (hh:mm:ss), for the file list's item template
    /// (its key "SecondsToTimespan"; no converter of that name was in the tree).
    /// </summary>
    public class SecondsToTimespanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is double seconds ? TimeSpan.FromSeconds(Math.Floor(seconds)).ToString(@"hh\:mm\:ss") : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
