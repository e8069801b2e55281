/*
 * Returns either a bidirectional audio menu label or a bool, depending on the bound type. A Device
 * of type BidirectionalAudio gets a stop or start label from the Localizer, based on its channels.
 * A bare DeviceType gets true only for BidirectionalAudio.
 */
using System;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using ZenbeTra.Localization;
using ZenbeTra.Models;

namespace ZenbeTra.Converters
{
    public class DeviceTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Device device)
            {
                if (device.DeviceType == DeviceType.BidirectionalAudio)
                {
                    // Any playing channel takes priority, so the stop label wins even if other
                    // channels are idle.
                    var bidirectionalChannel = device.Channels.Where(c => c.IsPlayingBidirectional);
                    if (bidirectionalChannel.Any())
                    {
                        return Localizer.Instance["MenuAudioBidirectionalStop"];
                    }
                }

                if (device.DeviceType == DeviceType.BidirectionalAudio)
                {
                    // This is reached only when no channel is playing, so it matches whenever the
                    // device has at least one channel.
                    var bidirectionalChannel = device.Channels.Where(c => !c.IsPlayingBidirectional);
                    if (bidirectionalChannel.Any())
                    {
                        return Localizer.Instance["MenuAudioBidirectional"];
                    }
                }
            }

            if (value is DeviceType deviceType)
            {
                return deviceType == DeviceType.BidirectionalAudio;
            }

            // A Device that is not bidirectional audio, or one with no channels, falls through to
            // false, as does any other value.
            return false ;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
