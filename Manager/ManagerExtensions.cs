using System;
using System.Globalization;

namespace Manager
{
    /// <summary>Amounts and dates as the pages show them, in the current culture.</summary>
    public static class ManagerExtensions
    {
        public static string ToNumberString(this decimal value) => value.ToString("#,##0.00", CultureInfo.CurrentCulture);

        public static string ToShortString(this Guid guid) => Converters.UniversalJson.GuidShortString.ToShortString(guid);

        public static Guid FromShortString(this string value) => Converters.UniversalJson.GuidShortString.FromShortString(value);

        public static string ToLocalShortDisplayString(this DateTime value) => value.ToString("d", CultureInfo.CurrentCulture);
    }
}
