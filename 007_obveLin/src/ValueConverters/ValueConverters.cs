using System.Globalization;
using Avalonia.Data.Converters;
using obveLin.Models;

namespace obveLin.ValueConverters;

/// <summary>True when the notification's type is the one named by the parameter.</summary>
public class NotificationTypeToVisibilityConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is NotificationType type && Enum.TryParse(parameter as string, out NotificationType wanted) && type == wanted;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>Null for an empty or null string, so a blank tooltip isn't shown.</summary>
public class NullIfEmptyStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string { Length: > 0 } text ? text : null;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>" (×3)" after a title folded three times; nothing for a single occurrence.</summary>
public class OccurrenceCountToSuffixConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is int count && count > 1 ? $" (×{count})" : "";

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}

/// <summary>True for an error notification whose details say more than its message, or that folds several errors.</summary>
public class ShouldShowErrorDetailsConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is Notification { Payload: ErrorNotificationPayload payload } notification &&
        (notification.OccurrenceCount > 1 || payload.Occurrences.Any(o => o.HasDetails));

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
