/*
 * Turns a device type into a visibility string for a binding.
 */
using Avalonia.Data.Converters;
using ZenbeTra.Models;
using System;
using System.Globalization;
using static ZenbeTra.Core.Constants;

namespace ZenbeTra.Converters
{
    public class DeviceTypeToVisibleConverter : IValueConverter
    {
        string iconDVR = "%";

        string iconDVRActive = "$";

        string iconIPC = "!";

        string iconIPCActive = "!";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DeviceType)
            {
                // IPC yields "Collapse" and every other device type yields "Visible". A value that
                // is not a DeviceType yields the Colors.ConnectionError constant.
                if ((DeviceType)value == DeviceType.IPC) return "Collapse";
                return "Visible";
            }
            return Colors.ConnectionError;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotImplementedException();
        }
    }
}
