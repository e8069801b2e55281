/*
 * Extension methods on string for emptiness and integer checks, for slicing by count or around the
 * first or last occurrence of a delimiter, and for splitting into fields. The slicing helpers
 * clamp the count or return the whole string when the delimiter is absent, and GetFields hands the
 * text to the StringBuilder field parser in this namespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BrisaLio.Core.Strings {
    public static class XStringExtensions {
        /// <summary>
        /// A null string compares unequal to the empty string, so it returns false.
        /// </summary>
        public static bool IsEmpty(this string str) {
            return (str == string.Empty);
        }

        public static bool IsNullOrEmpty(this string str) {
            return string.IsNullOrEmpty(str);
        }

        public static bool IsNullOrWhitespace(this string str) { 
            return string.IsNullOrWhiteSpace(str);
        }

        /// <summary>
        /// "hello" with 3 gives "llo"; a count larger than the length is clamped and returns the
        /// whole string.
        /// </summary>
        public static string Right(this string str, int count) {
            XArgumentChecker.ThrowIfLessThanZero(count, "count");
            if (count == 0)
                return string.Empty;
            count = Math.Min(count, str.Length);
            return str.Substring(str.Length - count, count);
        }

        /// <summary>
        /// "abc" with 10 is clamped to 3 and returns "abc".
        /// </summary>
        public static string Left(this string str, int count) {
            count = Math.Min(count, str.Length);
            return str.Substring(0, count);
        }

        public static string LeftOfFirst(this string str, char delimiter) {
            return str.LeftOfFirst(delimiter.ToString());
        }

        /// <summary>
        /// A null or empty delimiter yields an empty string, while an absent delimiter yields the
        /// whole string; "a.b.c" with "." gives "a".
        /// </summary>
        public static string LeftOfFirst(this string str, string delimiter) {
            if (string.IsNullOrEmpty(delimiter))
                return string.Empty;
            var position = str.IndexOf(delimiter);
            if (position == -1)
                return str;
            return str.Substring(0, position);
        }

        public static string LeftOfLast(this string str, char delimiter) {
            return str.LeftOfLast(delimiter.ToString());
        }

        /// <summary>
        /// "a.b.c" with "." cuts at the last dot and gives "a.b".
        /// </summary>
        public static string LeftOfLast(this string str, string delimiter) {
            if (string.IsNullOrEmpty(delimiter))
                return string.Empty;
            var position = str.LastIndexOf(delimiter);
            if (position == -1)
                return str;
            return str.Substring(0, position);
        }

        public static string RightOfLast(this string str, char delimiter) {
            return str.RightOfLast(delimiter.ToString());
        }

        public static string RightOfLast(this string str, string delimiter) {
            // Unlike the LeftOf helpers, an empty delimiter returns the whole string here.
            if (string.IsNullOrEmpty(delimiter))
                return str;
            var position = str.LastIndexOf(delimiter);
            if (position == -1)
                return str;
            // Skips the delimiter's full length, so "a.b.c" with "." gives "c".
            position = position + delimiter.Length;
            return str.Substring(position, str.Length - position);
        }

        public static string RightOfFirst(this string str, char delimiter) {
            return str.RightOfFirst(delimiter.ToString());
        }

        public static string RightOfFirst(this string str, string delimiter) {
            if (string.IsNullOrEmpty(delimiter))
                return str;
            var position = str.IndexOf(delimiter);
            if (position == -1)
                return str;
            // "a.b.c" with "." gives "b.c".
            position = position + delimiter.Length;
            return str.Substring(position, str.Length - position);
        }

        public static bool IsInteger(this string str) {
            long value;
            // Parsing as long means digit text outside the long range returns false.
            return long.TryParse(str, out value);
        }

        public static bool IsPositiveInteger(this string str) {
            long value;
            if (long.TryParse(str, out value) == false)
                return false;
            // Zero passes because the test is value >= 0.
            return (value >= 0);
        }

        public static bool IsNegativeInteger(this string str) {
            long value;
            if (long.TryParse(str, out value) == false)
                return false;
            return (value < 0);
        }

        public static IEnumerable<string> GetFields(this string str, char delimiter, bool excludeEmptyFields) {
            return str.GetFields(delimiter.ToString(), excludeEmptyFields);
        }

        public static IEnumerable<string> GetFields(this string str, string delimiter, bool excludeEmptyFields) {
            // A null str becomes an empty builder, which has no fields, so the result is empty.
            var sb = new StringBuilder(str);
            return sb.GetFields(delimiter, excludeEmptyFields);
        }
     }
}
