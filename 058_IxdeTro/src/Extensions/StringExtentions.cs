using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace IxdeTro.Extensions
{
    internal static class StringExtentions
    {
        /// <summary>
        /// Expects an even-length string with no separators; with an odd length, the last Substring
        /// call throws.
        /// </summary>
        public static byte[] HexStrToBytes(this string hex)
        {
            return Enumerable.Range(0, hex.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }

        /// <summary>
        ///     Преобразует строковое представление шестнадцатеричного стринга в массив байтов.
        ///     Плагин в КриптоПро работает с полем ввода. Если π в свойства поля ввода установлено, что стойки чиcловое
        ///     шестнадцатеричное значение, а в само поле стоить признак направления стороки справа налево
        ///     то для распознавания отправленной стороки подставляется признак направления слева направо.
        ///     Символ с данным признаком необходимо удалить.
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static byte[] DecodeHexString(this string hexString)
        {
            var space = 0;
            var hexStringWithNoWords = hexString;
            // Removes a leading U+200E left-to-right mark (8206) that the input field inserts.
            if (hexStringWithNoWords.Length > 0)
                if (hexStringWithNoWords[0] == 8206) //признак слева направа
                    hexStringWithNoWords = hexStringWithNoWords.Substring(1);

            for (var index = 0; index < hexStringWithNoWords.Length; index++)
                if (char.IsWhiteSpace(hexStringWithNoWords[index]))
                    space++;

            // Whitespace is not counted, so "0A 1B" gives 2 bytes; with an odd digit count the
            // last nibble is dropped.
            var hex = new byte[(hexStringWithNoWords.Length - space) / 2];

            byte newByte = 0;
            var secondHexChar = false;
            var byteArrPosition = 0;

            for (var index = 0; index < hexStringWithNoWords.Length; index++)
            {
                var hexChar = hexStringWithNoWords[index];

                if (char.IsWhiteSpace(hexChar))
                    continue;

                newByte = (byte)(newByte << 4);
                newByte = (byte)(newByte | HexToByte(hexChar));
                // A byte is written only after every second digit, so the upper nibble from the
                // earlier digit shifts out of the 8-bit value.
                secondHexChar = !secondHexChar;

                if (secondHexChar)
                    continue;

                hex[byteArrPosition] = newByte;
                byteArrPosition++;
            }

            return hex;
        }

        private static byte HexToByte(char val)
        {
            if (val <= '9' && val >= '0')
                return (byte)(val - '0');
            if (val >= 'a' && val <= 'f')
                return (byte)(val - 'a' + 10);
            if (val >= 'A' && val <= 'F')
                return (byte)(val - 'A' + 10);
            // A non-hex character returns 0xFF, which is OR-ed into the byte instead of raising an
            // error.
            return 0xFF;
        }

        public static byte[] EncodeToNativeAscii(this string value)
        {
            return Encoding.ASCII.GetBytes(value + "\0");
        }

        public static byte[] EncodeToNativeUnicode(this string value, bool bAddNull = false)
        {
            // This matches the native wide-char width, which is UTF-16 on Windows and UTF-32 on
            // other platforms.
            var encoding = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? Encoding.Unicode
                : Encoding.UTF32;

            return encoding.GetBytes(bAddNull ? value + "\0" : value);
        }
    }
}
