/*
 * Picks the highlight brush for a device row from a four-value multi-binding, in this order:
 * expanded flag, Device, default Brush and highlight colour string. The highlight wins when the
 * row is expanded or when any of the device's observable channels is playing bidirectional audio.
 * Otherwise the default brush is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using ZenbeTra.Models;

namespace ZenbeTra.Converters
{
    public class BoolToColorMultibindingConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Implementation

        /// <inheritdoc />
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count == 4)
            {
                if (values[0] is bool isExpand && values[1] is Device device && values[2] is Brush brush &&
                    values[3] is string color)
                {
                    // The colour is parsed on every call, so an unparsable colour string throws
                    // here even when the default brush would have been returned.
                    var selectedBrush = Brush.Parse(color);

                    if (isExpand) return selectedBrush;

                    // A null channel collection is treated as no channel playing.
                    if (device.ObservableChannels != null)
                    {
                        foreach (var channel in device.ObservableChannels)
                        {
                            if (channel.IsPlayingBidirectional) return selectedBrush;
                        }
                    }

                    return brush;
                }
            }

            // A wrong value count, or any value of the wrong type, gives a white brush.
            return Brush.Parse("#FFFFFF");
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
