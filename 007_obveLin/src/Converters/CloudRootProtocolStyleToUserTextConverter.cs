/*
 * Turns a protocol-style cloud root string into display text, showing an empty root as
 * "Multi-cloud". It is one-way only.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using obveLin.Models;

namespace obveLin.Converters;

public class CloudRootProtocolStyleToUserTextConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Convert cloud root value to user text
        if (value is string protocolStyleCloudRoot && targetType.IsAssignableTo(typeof(string)))
            return protocolStyleCloudRoot == "" ? "Multi-cloud" : protocolStyleCloudRoot;
        // Reached when the value is not a string (null included) or the target cannot take a
        // string, so the binding reports an error instead of showing text.
        return new BindingNotification(new InvalidCastException(), BindingErrorType.Error);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
