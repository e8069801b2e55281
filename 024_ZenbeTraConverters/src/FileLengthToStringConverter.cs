/*
 * Formats a byte count as text in KB, MB or GB with two decimals, using the thread's current
 * culture.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace ZenbeTra.Converters
{
    public class FileLengthToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is long number)
            {
                var numberMB = number / 1048576d;
                var numberGB = number / 1073741824d;
                var numberKB = number / 1024d;
                // The units are 1024-based, but the switch to GB happens at 1000 MB. So
                // 1,500,000,000 bytes is about 1430.5 MB and prints as 1.40GB, while 524,288 bytes
                // is 0.5 MB and prints as 512.00KB.
                if(numberMB < 1)
                {
                    return $"{numberKB:F2}KB";
                }else if (numberMB < 1000 )
                {
                    return $"{numberMB:F2}MB";
                }else
                {
                    return $"{numberGB:F2}GB";
                }
            }
            // A value that is not a long is wrapped in a binding notification rather than
            // formatted.
            return new BindingNotification(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new BindingNotification(value);
        }
    }
}
