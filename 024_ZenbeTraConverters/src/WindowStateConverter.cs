using System;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data.Converters;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// True while the window is in full screen; back, true gives FullScreen and false Normal.
    /// </summary>
    public class WindowStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is WindowState.FullScreen;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? WindowState.FullScreen : WindowState.Normal;
    }
}
