/*
 * Chooses one of four glyph strings from a device type and a boolean passed as the converter
 * parameter.
 */
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using ZenbeTra.Models;
using System;
using System.Globalization;

namespace ZenbeTra.Converters
{
    public class DeviceTypeToFontIconConverter : IValueConverter
    {
        string iconDVR = "%";

        string iconDVRActive = "$";

        string iconIPC = "!";

        string iconIPCActive = "Q";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a boxed bool and the value a DeviceType, because both are cast
            // directly and any other type makes the cast throw. IPC gets the IPC glyphs and every
            // other device type gets the DVR glyphs.
            bool IPC = (bool)parameter;
            if ((DeviceType)value == DeviceType.IPC)
            {
                if (IPC) return iconIPCActive;
                return iconIPC;
            }
            if (IPC) return iconDVRActive;
            return iconDVR;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new NotImplementedException();
        }
    }
}
