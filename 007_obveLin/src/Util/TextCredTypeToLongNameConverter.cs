/*
 * A one-way Avalonia binding converter that turns a short credential string into a display name.
 * The first two characters pick a cloud label, and the rest from index 5 on is appended with
 * slashes turned into dashes.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace obveLin.Util;

public class TextCredTypeToLongNameConverter : IValueConverter
{
    public static string ToLongName(string sourceText)
    {
        // The input must be at least two characters long or this slice throws. An unknown prefix
        // stays as its own two characters.
        var cloudType = sourceText[..2];
        switch (sourceText[..2])
        {
            case "s3":
                cloudType = "S3";
                break;

            case "gs":
                cloudType = "Google Cloud Storage";
                break;

            case "az":
                cloudType = "Azure";
                break;
        }

        if (sourceText.Length < 5)
        {
            return cloudType;
        }
        
        return cloudType + "-" + sourceText[5..].Replace('/', '-');

    }
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string sourceText && targetType.IsAssignableTo(typeof(string)))
            return ToLongName(sourceText);
        // returning UnsetValueType.Instance doesn't work, because of https://github.com/AvaloniaUI/Avalonia/issues/17657
        return new BindingNotification(new InvalidCastException(), BindingErrorType.Error);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
