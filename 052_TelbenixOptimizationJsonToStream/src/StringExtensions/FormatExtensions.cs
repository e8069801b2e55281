/*
 * Replaces the three mapped escape sequences, in these exact spellings, with their characters in
 * one chunk, and carries an escape cut at the chunk's end into the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telbenix.Optimization.JsonToStreamOperations.StringExtensions
{
    public static class FormatExtensions
    {
        private static Dictionary<string, string> _escapedUnicodeCharactersMap = new Dictionary<string, string>
        {
            { @"\u002B", "+" },
            { @"\u003D", "=" },
            { @"\u002F", "/" }
        };

        private const int EscapedLength = 6;

        public static EscapeFormatInfo UnescapeUnicodeCharacters(this string input, EscapeFormatInfo info)
        {
            foreach (var (escapedLongUnicode, unicode) in _escapedUnicodeCharactersMap)
            {
                input = input.Replace(escapedLongUnicode, unicode);
            }

            if (info.TornEscapedCharDetected)
            {
                var remainingLength = EscapedLength - info.Cut.Length;
                var escapedChar = _escapedUnicodeCharactersMap.FirstOrDefault(cm =>
                    cm.Key.EndsWith(input.Substring(0, remainingLength)));

                if (string.IsNullOrEmpty(escapedChar.Key))
                {
                    input = info.Cut + input;
                }
                else
                {
                    input = escapedChar.Value + input[remainingLength..];
                }
            }

            // Only the last backslash is checked; if the text from it to the end begins a key,
            // that text is removed and returned as Cut.
            var escapedCharStartIndexOffset = input.LastIndexOf('\\');
            if (escapedCharStartIndexOffset < 0)
                return new EscapeFormatInfo { CleanStr = input };

            var charTorn = input[escapedCharStartIndexOffset..];
            var hashMapData = _escapedUnicodeCharactersMap.FirstOrDefault(cm => cm.Key.StartsWith(charTorn));

            if (string.IsNullOrEmpty(hashMapData.Key))
                return new EscapeFormatInfo() { CleanStr = input };

            input = input[..escapedCharStartIndexOffset];

            return new EscapeFormatInfo { TornEscapedCharDetected = true, CleanStr = input, Cut = charTorn };
        }
    }
}
