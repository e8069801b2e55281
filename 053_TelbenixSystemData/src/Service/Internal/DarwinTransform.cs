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
            // Split into 5 standard GUID parts (Data1, Data2, Data3, Data5, Data6)
            string data1 = raw.Substring(0, 8);   // Time-low
            string data2 = raw.Substring(8, 4);   // Time-mid
            string data3 = raw.Substring(12, 4);  // Time-high and version
            string data5 = raw.Substring(16, 4);  // Clock seq
            string data6 = raw.Substring(20, 12); // Node

            // Reverse the first three components
            string reversedData1 = ReverseString(data1);
            // For example, Data1 "12345678" becomes "87654321", and Data2 "ABCD" becomes "DCBA".
            string reversedData2 = ReverseString(data2);
            string reversedData3 = ReverseString(data3);

            // Swap byte order for the last two components
            string swappedData5 = SwapByteOrder(data5);
            // The two hex digits of each byte trade places, so "ABCD" becomes "BADC".
            string swappedData6 = SwapByteOrder(data6);

            // There are no separators, so the result is always 32 characters.
            return reversedData1 + reversedData2 + reversedData3 + swappedData5 + swappedData6;
        }

        private static string UnpackGuidString(string packed)
        {
            // Split into packed segments
            string reversedData1 = packed.Substring(0, 8);
            string reversedData2 = packed.Substring(8, 4);
            string reversedData3 = packed.Substring(12, 4);
            string swappedData5 = packed.Substring(16, 4);
            string swappedData6 = packed.Substring(20, 12);

            // Reverse the first three components back
            string data1 = ReverseString(reversedData1);
            string data2 = ReverseString(reversedData2);
            string data3 = ReverseString(reversedData3);

            // Swap the byte order back for the last two components
            string data5 = SwapByteOrder(swappedData5);
            string data6 = SwapByteOrder(swappedData6);

            // Combine with hyphens to create standard GUID format
            return $"{data1}-{data2}-{data3}-{data5}-{data6}";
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
