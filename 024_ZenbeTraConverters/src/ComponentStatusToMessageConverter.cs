/*
 * Turns a ComponentStatus into localized status text by looking up one resource key per case in
 * Localizer.Instance. Conversion back is not supported.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using ZenbeTra.Localization;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Converters
{
    public class ComponentStatusToMessageConverter : IValueConverter
    {
        #region IValueConverter Implementation

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ComponentStatus enumValue)
            {
                switch (enumValue)
                {
                    // The key is looked up on each call, so the text reflects the Localizer's
                    // current strings.
                    case ComponentStatus.None:
                        return Localizer.Instance["ComponentNone"];
                    // Disconnected and Error share one message, so the displayed text cannot tell
                    // them apart.
                    case ComponentStatus.Disconnected:
                    case ComponentStatus.Error:
                        return Localizer.Instance["ComponentDisconnected"];
                    case ComponentStatus.Connecting:
                        return Localizer.Instance["ComponentConnecting"];
                    case ComponentStatus.Reconnecting:
                        return Localizer.Instance["ComponentReconnecting"];
                    case ComponentStatus.Connected:
                        return Localizer.Instance["ComponentConnected"];
                    case ComponentStatus.SearchingVideo:
                        return Localizer.Instance["ComponentSearchingVideo"];
                    case ComponentStatus.Downloading:
                        return Localizer.Instance["ComponentDownloading"];
                }
            }

            // A status with no case here, or a value that is not a ComponentStatus (including
            // null), shows as empty text rather than throwing.
            return string.Empty;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
