using System;

namespace Manager
{
    /// <summary>Keys as the session cookie writes them; a business's objects by its key.</summary>
    public static class ManagerExtensions
    {
        public static Database Get(this Guid fileId) => ApplicationData.Get(fileId);

        public static string ToShortString(this Guid guid) => Converters.UniversalJson.GuidShortString.ToShortString(guid);

        public static Guid FromShortString(this string value) => Converters.UniversalJson.GuidShortString.FromShortString(value);
    }
}
