/*
 * Builds a menu item header from a playing flag and two localization keys, choosing the text for
 * the current state.
 */
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using ZenbeTra.Localization;
using System;
using System.Collections.Generic;

namespace ZenbeTra.Converters
{
    public class MenuItemAudioHeaderConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects exactly three values: the flag, then the key for the not-playing state, then
            // the key for playing. Keys are resolved through the shared Localizer instance on each
            // conversion, and any other shape of input gives the literal "Wrong data!" text.
            if (values.Count == 3)
            {
                if (values[0] is bool IsPlaying)
                {
                    if (values[1] is string NotPlayingKey && values[2] is string PlayingKey)
                    {
                        if (!IsPlaying)
                        {
                            return Localizer.Instance[NotPlayingKey];
                        }
                        else
                        {
                            return Localizer.Instance[PlayingKey];
                        }
                    }
                }
            }
            return "Wrong data!";
        }
    }


}
