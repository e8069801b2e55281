/*
 * Tells whether a speed lies within an inclusive range given as a two-element int array parameter.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace ZenbeTra.Converters
{
    public class HideAudioMenuItemSpeedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int speed)
            {
                if(parameter is int[] speedLimits)
                {
                    if (speedLimits.Length == 2)
                    {
                        // Both ends are included: with {1, 4}, speeds 1 and 4 give true and 5
                        // gives false. A non-int value, or a parameter that is not a two-element
                        // array, returns the value wrapped in a binding notification.
                        return speed >= speedLimits[0] && speed <= speedLimits[1];
                    }
                }
            }
            return new BindingNotification(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new BindingNotification(value);
        }
    }
}
