/*
 * Turns a device type into one of two bitmap images, and maps a bitmap back to a device type by
 * comparing it with those same images.
 */
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using ZenbeTra.Models;
using System;
using System.Globalization;
using System.Reflection;
using static ZenbeTra.Core.Constants;

namespace ZenbeTra.Converters
{
    public class DeviceTypeToIconConverter : IValueConverter
    {
        /// <summary>
        /// Each converter instance loads its own pair of bitmaps at construction, from the Assets
        /// folder of the entry assembly through an avares URI.
        /// </summary>
        Bitmap DVR = new Bitmap(AssetLoader.Open(new Uri(@$"avares://{Assembly.GetEntryAssembly().GetName().Name}/Assets/Images/Icons/device_dvr.png")));
        Bitmap IPC = new Bitmap(AssetLoader.Open(new Uri(@$"avares://{Assembly.GetEntryAssembly().GetName().Name}/Assets/Images/Icons/device_camera.png")));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DeviceType)
            {
                var device = (DeviceType)value;
                // Only IPC gets the camera image. UNKOWN, DVR, ANY and any other value use the DVR
                // image.
                switch (device)
                {
                    case DeviceType.UNKOWN:
                        return DVR;
                    case DeviceType.DVR:
                        return DVR;
                    case DeviceType.IPC:
                        return IPC;
                    case DeviceType.ANY:
                        return DVR;
                }
                return DVR;
            }
            // A value that is not a DeviceType gets the Colors.ConnectionError constant instead of
            // an image.
            return Colors.ConnectionError;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a bitmap equal to this instance's IPC field maps back to IPC. Any other bitmap
            // gives DVR, and a non-bitmap gives UNKOWN.
            if (value is Bitmap bitmap)
            {
                if (bitmap == IPC)
                    return DeviceType.IPC;
                return DeviceType.DVR;
            }
            return DeviceType.UNKOWN;
        }
    }
}
