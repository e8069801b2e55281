/*
 * Decides whether a channel's bidirectional control is enabled, from its live-view state and the
 * audio state of its device's channels.
 */
using Avalonia.Data.Converters;
using ZenbeTra.Models;
using System;
using System.Globalization;
using System.Linq;

namespace ZenbeTra.Converters
{
    public class EnableBidirectionalChannelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is Channel item){
                // A channel off live view is disabled. So is any channel whose device has some
                // channel, itself included, on live view and playing audio. Non-channel values
                // enable the control.
                if (item.IsOnLiveView == false) return false;
                if(item.Device.ObservableChannels.Any(x => x.IsOnLiveView == true && x.IsPlayingAudio == true))
                {
                    return false;
                }
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
