/*
 * Decides whether a device's bidirectional control is enabled, from its online state and its
 * channels' audio state.
 */
using Avalonia.Data.Converters;
using ZenbeTra.Models;
using System;
using System.Globalization;
using System.Linq;

namespace ZenbeTra.Converters
{
    public class EnableBidirectionalDeviceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is Device item)
            {
                // An offline device is disabled only when its channel collection is non-null, so
                // an offline device with null channels still yields true. Null entries are skipped
                // when looking for a live, audio-playing channel.
                if (item.IsDeviceOnline == false && item.ObservableChannels != null) return false;
                if(item.ObservableChannels != null && item.ObservableChannels.Any(x=>x!=null && x.IsOnLiveView == true && x.IsPlayingAudio == true)) return false;
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
