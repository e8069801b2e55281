/*
 * Picks display values from device state for two bindings: a brush taken from application
 * resources for a device, and a boolean combined from two bound values. Both classes convert one
 * way only.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ZenbeTra.Converters
{
    public class ColorConvert:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a device with exactly one channel can get the high brush. Devices with zero or
            // several channels, and any non-device value, fall through to the mid brush. Both
            // brushes are looked up by key in the current application's resources on every call.
            if (value is Models.Device device && device.Channels.Count == 1)
            {
                if (device.Channels.Where(c => c.IsPlayingBidirectional).Any())
                {
                    return Application.Current.FindResource("ThemeControlHighBrush");
                }
            }

            return Application.Current.FindResource("ThemeControlMidBrush");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class TwoValuesToBooleanConverter : IMultiValueConverter
    {

        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count < 2)
            {
                return false;
            }
            // An IPC device type paired with true wins outright. A non-IPC type then fails the
            // two-bool test below, because the first value is not a bool, so it yields false.
            if (values[0] is Models.DeviceType deviceType && values[1] is bool isNotMainWindow)
            {
                if (deviceType == Models.DeviceType.IPC && isNotMainWindow)
                {
                    return true;
                }
            }

            if (values[0] is bool flag1 && values[1] is bool flag2)
            {
                return flag1 & flag2;
            }
            return false;
        }

        public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
