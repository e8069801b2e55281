/*
 * Enables a menu entry only when the camera is online and not in a discovery state. It reads a
 * two-value multi-binding: the online flag first, then the status.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

namespace ZenbeTra.Converters
{
    public class BidirectionalMenuItemEnabledConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count < 2) return false;
            // Anything other than a bool, including null, counts as offline.
            var cameraIsOnline = (values[0] as bool?) ?? false;

            var cameraStatus = values[1]?.ToString();
            // The status is compared by its text, so an enum or string whose name is Reconnecting
            // or SearchingVideo disables the entry.
            bool descoverying = cameraStatus == "Reconnecting" || cameraStatus == "SearchingVideo";

            return cameraIsOnline && !descoverying;
        }        
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
