using System;
using System.IO;
using System.Text;
using Helpers.SystemInfo;

namespace Helpers.Strings
{
    public static class StringExtensions
    {
        /// <summary>
        /// One spelling per folder: the full path without a trailing separator (a root keeps its
        /// own), lower-cased on Windows where paths ignore case.
        /// </summary>
        public static string NormalizePath(this string path)
        {
            string fullPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
            return OsTypeHelper.IsWindows() ? fullPath.ToLowerInvariant() : fullPath;
        }

        public static string RemoveNewLine(this string text)
        {
            return text?.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }

        public static bool IsBase64(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            var buffer = new byte[text.Length];
            return Convert.TryFromBase64String(text, buffer, out _);
        }

        /// <summary>
        /// Base64 of the UTF-8 bytes of the text; null stays null.
        /// </summary>
        public static string ConvertToBase64(this string text)
        {
            return text == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// The UTF-8 text held in base64; null stays null.
        /// </summary>
        public static string ConvertFromBase64(this string base64)
        {
            return base64 == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
