using System;
using System.Text;

namespace Telbenix.SystemData.Service.Internal
{
    /// <summary>
    /// Provides methods to pack and unpack GUIDs using Darwin's Custom Reversed transformation.
    /// Best for capital letters only!
    /// </summary>
    public static class DarwinTransform
    {
        /// <summary>
        /// Packs a standard GUID into Darwin's 32-character reversed format
        /// </summary>
        /// <param name="guid">The GUID to pack</param>
        /// <returns>A 32-character string with reversed component order and swapped bytes</returns>
        public static string PackGuid(Guid guid)
            => PackGuidString(guid.ToString("N").ToUpperInvariant());

        /// <summary>
        /// Unpacks a Darwin's 32-character reversed format back to a standard GUID
        /// </summary>
        /// <param name="packed">The 32-character packed GUID string</param>
        /// <returns>The original GUID</returns>
        /// <exception cref="ArgumentNullException">Thrown when packed is null</exception>
        /// <exception cref="ArgumentException">Thrown when packed is not 32 characters long</exception>
        public static Guid UnpackGuid(string packed)
        {
            if (packed == null)
                throw new ArgumentNullException(nameof(packed));

            // Every Substring in UnpackGuidString assumes exactly 32 characters. A shorter string
            // would make it throw, and a longer one would have its tail silently dropped.
            if (packed.Length != 32)
                throw new ArgumentException("Packed GUID must be 32 characters", nameof(packed));

            // Non-hex characters pass the length check and surface here as a FormatException from
            // ParseExact. Uppercasing makes the input's case irrelevant.
            return Guid.ParseExact(UnpackGuidString(packed.ToUpperInvariant()), "D");
        }

        /// <summary>
        /// raw is the "N" form: 32 hex digits, no hyphens. Reversal and pair swapping are each
        /// their own inverse, so unpacking reuses the same helpers.
        /// </summary>
        private static string PackGuidString(string raw)
        {
            // Split into 5 standard GUID parts (timeLow, timeMid, timeHighAndVersion, clockSeq, node)
            string timeLow = raw.Substring(0, 8);   // Time-low
            string timeMid = raw.Substring(8, 4);   // Time-mid
            string timeHighAndVersion = raw.Substring(12, 4);  // Time-high and version
            string clockSeq = raw.Substring(16, 4);  // Clock seq
            string node = raw.Substring(20, 12); // Node

            // Reverse the first three components
            string reversedTimeLow = ReverseString(timeLow);
            // For example, timeLow "12345678" becomes "87654321", and timeMid "ABCD" becomes "DCBA".
            string reversedTimeMid = ReverseString(timeMid);
            string reversedTimeHighAndVersion = ReverseString(timeHighAndVersion);

            // Swap byte order for the last two components
            string swappedClockSeq = SwapByteOrder(clockSeq);
            // The two hex digits of each byte trade places, so "ABCD" becomes "BADC".
            string swappedNode = SwapByteOrder(node);

            // There are no separators, so the result is always 32 characters.
            return reversedTimeLow + reversedTimeMid + reversedTimeHighAndVersion + swappedClockSeq + swappedNode;
        }

        private static string UnpackGuidString(string packed)
        {
            // Split into packed segments
            string reversedTimeLow = packed.Substring(0, 8);
            string reversedTimeMid = packed.Substring(8, 4);
            string reversedTimeHighAndVersion = packed.Substring(12, 4);
            string swappedClockSeq = packed.Substring(16, 4);
            string swappedNode = packed.Substring(20, 12);

            // Reverse the first three components back
            string timeLow = ReverseString(reversedTimeLow);
            string timeMid = ReverseString(reversedTimeMid);
            string timeHighAndVersion = ReverseString(reversedTimeHighAndVersion);

            // Swap the byte order back for the last two components
            string clockSeq = SwapByteOrder(swappedClockSeq);
            string node = SwapByteOrder(swappedNode);

            // Combine with hyphens to create standard GUID format
            return $"{timeLow}-{timeMid}-{timeHighAndVersion}-{clockSeq}-{node}";
        }

        private static string ReverseString(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        private static string SwapByteOrder(string s)
        {
            // Only 4- and 12-character segments reach here, so this never fires from the callers
            // shown.
            if (s.Length % 2 != 0)
                throw new ArgumentException("String length must be even", nameof(s));

            var result = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i += 2)
            {
                result.Append(s[i + 1]);
                result.Append(s[i]);
            }
            return result.ToString();
        }
    }
}
