using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace obveLin.Util;

public class TextSanitiseCloudPrefixForMountLabelConverter : IValueConverter
{
    public static string Sanitise(string sourceText)
    {
        // Takes the first two characters and maps s3, gs and az to display names; any other prefix
        // stays as it is. Input shorter than two characters throws ArgumentOutOfRangeException.
        var prefix = sourceText[..2];
        switch (sourceText[..2])
        {
            case "s3":
                prefix = "S3";
                break;
            case "gs":
                prefix = "GCS";
                break;
            case "az":
                prefix = "AZ";
                break;
        }

        if (sourceText.Length <= 5)
        {
            return prefix;
        }

        return prefix + "-" + sourceText[5..].Replace('/', '-');
    }

    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string uri && targetType.IsAssignableTo(typeof(string)))
        {
            return Sanitise(uri);
        }

        // Input that is not a string, or a target that is not a string, is reported as a binding
        // error instead of throwing.
        return new BindingNotification(new InvalidCastException(), BindingErrorType.Error);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
