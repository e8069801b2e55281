/*
 * Binds a fisheye position to the checked state of one button per position, with that button's
 * position given as the parameter.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using ZenbeTra.Models.Enums;
using System;
using System.Globalization;

namespace ZenbeTra.Converters
{
    public class FisheyePositionToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A button is checked only when the bound position equals the parameter. A missing or
            // mistyped parameter, or a value that is not a position, leaves the button unchecked.
            if (value is FisheyePosition enumValue)
            {
                if (parameter is FisheyePosition buttonValue)
                {
                    return enumValue == buttonValue;     
                }
            }
            return false;
        }

        /// <summary>
        /// A wrong parameter writes back MANYTOONE; unchecking a button leaves the
        /// position as it was.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool newValue)
            {
                if (parameter is FisheyePosition buttonValue)
                {
                    if (newValue)
                    {
                        return buttonValue;
                    }
                    // Returning DoNothing skips the write to the source altogether, instead of
                    // sending any value back.
                    return BindingOperations.DoNothing;
                }
            }
            return FisheyePosition.MANYTOONE;
        }
    }
}
