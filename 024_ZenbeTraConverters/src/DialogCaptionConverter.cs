/*
 * Expands a marked-up caption string into a small layout, with an image or font glyph on top and
 * text below it. The string is split on a marker: the part before it supplies the picture and the
 * part after it the caption text. Strings without a marker pass through unchanged.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using System;
using System.Globalization;
using System.Linq;

namespace ZenbeTra.Converters
{
    public class DialogCaptionConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string values, including null, are returned untouched.
            var captionValue = value as string;
            if (captionValue == null)
            {
                return value;
            }
            // The image marker is tested first, so a string holding both markers is laid out as an
            // image. Only the first two split pieces are used: with "uri|image|Title", split[0] is
            // "uri" and split[1] is "Title".
            if (captionValue.Contains("|image|"))
            {
                // Row one is star-sized for the picture. Row two sizes to the caption, which gets
                // a 10-unit top margin.
                var container = new Grid() { RowDefinitions = new RowDefinitions("*,Auto") };
                var split = captionValue.Split("|image|");
                // The text before the marker must be a valid asset URI. It is opened and decoded
                // into a new bitmap on each conversion and shown at a fixed width of 80.
                var image = new Image() { Width = 80, Source = new Avalonia.Media.Imaging.Bitmap(AssetLoader.Open(new Uri(split[0]))) };

                var caption = new TextBlock()
                {
                    Margin = new Avalonia.Thickness(0, 10, 0, 0),
                    Text = split[1],
                    HorizontalAlignment = HorizontalAlignment.Center,
                };
                Grid.SetRow(image, 0);
                Grid.SetRow(caption, 1);
                container.Children.Add(image);
                container.Children.Add(caption);
                return container;
            }
            if (captionValue.Contains("|fontIcon|"))
            {
                var container = new Grid() { RowDefinitions = new RowDefinitions("*,Auto") };
                var split = captionValue.Split("|fontIcon|");
                // The text before the marker is shown as a glyph with the FontButton style class,
                // at size 50 and at least 80 wide, matching the width of the image variant.
                var fontIcon = new TextBlock()
                {
                    Classes = { "FontButton" },
                    FontWeight = Avalonia.Media.FontWeight.Light,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    FontSize = 50,
                    MinWidth = 80,
                    TextAlignment = Avalonia.Media.TextAlignment.Center,
                    Text = split[0]
                };

                var caption = new TextBlock()
                {
                    Margin = new Avalonia.Thickness(0, 10, 0, 0),
                    Text = split[1],
                    HorizontalAlignment = HorizontalAlignment.Center,
                };
                Grid.SetRow(fontIcon, 0);
                Grid.SetRow(caption, 1);
                container.Children.Add(fontIcon);
                container.Children.Add(caption);
                return container;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
