using System;

namespace Manager
{
    /// <summary>Keys as the session cookie writes them.</summary>
    public static class ManagerExtensions
    {
        public static string ToShortString(this Guid guid) => Converters.UniversalJson.GuidShortString.ToShortString(guid);

        public static Guid FromShortString(this string value) => Converters.UniversalJson.GuidShortString.FromShortString(value);
    }
}
