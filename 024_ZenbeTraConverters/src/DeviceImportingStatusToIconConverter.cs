/*
 * Shows an import result icon for a DeviceImportingStatus. Each converter instance loads the three
 * bitmaps once from fixed resources in the ZenbeTra assembly and reuses them for every conversion.
 * Only the direction from status to icon is supported.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using ZenbeTra.Models.Enums;

using Bitmap = Avalonia.Media.Imaging.Bitmap;
using Uri = System.Uri;

namespace ZenbeTra.Converters
{
    public class DeviceImportingStatusToIconConverter : IValueConverter
    {
        private readonly Bitmap _success;
        private readonly Bitmap _warning;
        private readonly Bitmap _error;

        /// <summary>
        /// The resources are loaded at construction, so any failure to open one surfaces when the
        /// converter is created rather than at first conversion.
        /// </summary>
        public DeviceImportingStatusToIconConverter()
        {
            _success = new Bitmap(AssetLoader.Open(new Uri("avares://ZenbeTra/Assets/Images/Alerts/icon_color_success.png")));
            _warning = new Bitmap(AssetLoader.Open(new Uri("avares://ZenbeTra/Assets/Images/Alerts/icon_color_warning.png")));
            _error = new Bitmap(AssetLoader.Open(new Uri("avares://ZenbeTra/Assets/Images/Alerts/icon_color_error.png")));
        }

        #region IValueConverter Implementation

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DeviceImportingStatus status)
            {
                // AlreadyExists gets the warning icon and Successful gets the success icon.
                // Invalid and any unlisted status get the error icon.
                return status switch
                {
                    DeviceImportingStatus.AlreadyExists => _warning,
                    DeviceImportingStatus.Successful => _success,
                    DeviceImportingStatus.Invalid => _error,
                    _ => _error
                };
            }

            // Non-status values, including null, also show the error icon.
            return _error;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
