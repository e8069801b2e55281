/*
 * Colours a recording indicator: a bool selects one of two shared brushes, and ConvertBack reports
 * whether a brush is the on brush. Wrong input types throw ArgumentException in both directions.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace ZenbeTra.Converters
{
    public class BoolToRecordingBrushConverter : IValueConverter
    {
        /// <summary>
        /// These are static readonly, so every binding shares the same instances and ConvertBack
        /// can recognise them by reference.
        /// </summary>
        private static readonly SolidColorBrush OffBrush = new SolidColorBrush(Color.FromRgb(250, 250, 250), 1);

        private static readonly SolidColorBrush OnBrush = new SolidColorBrush(Color.FromRgb(216, 78, 67), 1);

        #region IValueConverter Implementation

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
            {
                if (b == false)
                {
                    return OffBrush;
                }

                return OnBrush;
            }

            throw new ArgumentException($"{nameof(value)} must be a bool.", nameof(value));
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SolidColorBrush brush)
            {
                // Only the OnBrush instance gives true. OffBrush and any other brush, even one of
                // the same colour, give false.
                return brush == OnBrush;
            }

            throw new ArgumentException($"{nameof(value)} must be a SolidColorBrush.", nameof(value));
        }

        #endregion
    }
}
