using System;
using System.Globalization;
using Avalonia.Data.Converters;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Converters
{
    /// <summary>
    /// False while the tile's status disables its icons and menu items (no stream yet, or lost);
    /// true for every other status.
    /// </summary>
    public class ComponentStatusIconDisableToReverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not ComponentStatus status)
                return false;

            return status switch
            {
                ComponentStatus.None or ComponentStatus.Connecting or ComponentStatus.Reconnecting
                    or ComponentStatus.Disconnected or ComponentStatus.Loading or ComponentStatus.Error => false,
                _ => true
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
