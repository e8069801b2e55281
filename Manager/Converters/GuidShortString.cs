using System;

namespace Manager.Converters.UniversalJson
{
    /// <summary>A Guid as 22 URL-safe base64 characters (the session cookie holds two of them).</summary>
    public static class GuidShortString
    {
        public static string ToShortString(Guid guid) =>
            Convert.ToBase64String(guid.ToByteArray()).Substring(0, 22).Replace('+', '-').Replace('/', '_');

        public static Guid FromShortString(string value) =>
            new Guid(Convert.FromBase64String(value.Replace('-', '+').Replace('_', '/') + "=="));
    }
}
