using System;

namespace Manager
{
    /// <summary>Dates as the business sees them: UTC moved by the configured offset (the server's own by default).</summary>
    public static class DateTimeWithTimeZone
    {
        public static TimeSpan BaseUtcOffset = TimeZoneInfo.Local.BaseUtcOffset;

        public static DateTime Now => DateTime.UtcNow + BaseUtcOffset;

        public static DateTime Today => Now.Date;

        public static string GetOffsetToUtcString(TimeSpan offset) =>
            "UTC" + (offset < TimeSpan.Zero ? "-" : "+") + offset.Duration().ToString(@"hh\:mm");
    }
}
