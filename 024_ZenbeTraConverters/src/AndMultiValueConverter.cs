/*
 * Combines several bound values into one logical AND for a multi-binding. Conversion back is not
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Data.Converters;


namespace ZenbeTra.Converters
{
    public class AndMultiValueConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Implementation

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc />
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty or null list gives false here, whereas All on an empty list would give
            // true.
            if (values == null || values.Count == 0)
            {
                return false;
            }

            // One unset binding makes the whole result false before ToBoolean sees any value.
            // Other values go through Convert.ToBoolean, so null counts as false and a type it
            // cannot convert throws.
            if (values.Any(o => o is UnsetValueType)) return false;
            return values.All(System.Convert.ToBoolean);
        }

        #endregion
    }
}
