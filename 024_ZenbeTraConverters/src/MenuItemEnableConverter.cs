/*
 * Two multi-value converters each combine an is-playing flag with a can-execute flag into a menu
 * item's enabled state, wrapped in a binding notification.
 */
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ZenbeTra.Converters
{
    public class MenuItemEnableConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Any() && values.Count == 2)
            {
                // Enabled only while playing and the command cannot execute, so true and false
                // give true. Anything other than exactly two bools gives false.
                if (values[0] is bool IsPlaying && values[1] is bool CanExecute)
                {
                    return new BindingNotification(IsPlaying && !CanExecute);
                }
            }
            return new BindingNotification(false);
        }
    }

    public class MenuItemEnableConnectionConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Any() && values.Count == 2)
            {
                // Here both flags must be true. The non-short-circuit & gives the same result as
                // && for plain bools.
                if (values[0] is bool IsPlaying && values[1] is bool CanExecute)
                {
                    return new BindingNotification(IsPlaying & CanExecute );
                }
            }
            return new BindingNotification(false);
        }
    }
}
