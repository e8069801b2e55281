using System;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace BrisaLio.Core
{
    /// <summary>
    /// Base-64 values are ordered as in MIME encoded data, as follows: "Base with alphabet" example
    /// value 0-25 A-Z 0 26-51 a-z 26 52-61 0-9 52 62 + 62 63 / 63 padding = none pad bytes = none
    /// </summary>
    public enum XRadix
    {
        Base2 = 2,
        Base8 = 8,
        Base10 = 10,
        Base16 = 16,
        Base64 = 64
    }

    /// <summary>
    /// Provides static methods to convert numbers to and from their string representation in any
    /// numeric base from 2 to 64. Base 10 uses the standard .NET String To Numeric Conversion and
    /// Base 64 conforms to the MIME Standard ordering of characters in the string.
    /// Bases up to 36 are parsed case-insensitively.
    /// </summary>
    internal static class XConvert
    {
        // Use a string like [0-9A-Za-z] to indicate digits greater than ten are single alphabetic
        // characters, consecutive in ascending order with no gaps.

        public const string
            Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz+/"; // Base64 Is
        // MIME
        // Standard

        #region NumericToString Methods

        public static string ToString(long value, XRadix radix) => ToString(value, (int) radix);

        public static string ToString(ulong value, XRadix radix) => ToString(value, (int) radix);

        /// <summary>
        /// Converts a Signed Integer to its base Radix string representation.
        /// </summary>
        public static string ToString(long value, int radix)
        {
            // The radix must lie between 2 and Digits.Length (64) so that every remainder can
            // index a character of Digits.
            XArgumentChecker.ThrowIfLessThan(2, radix, nameof(radix));
            XArgumentChecker.ThrowIfGreaterThan(Digits.Length, radix, nameof(radix));

            StringBuilder result = new StringBuilder();

            bool negative = value < 0;
            // A do/while rather than a while, so that zero still writes one digit and returns "0".
            do
            {
                // Each pass takes the lowest digit and prepends it, so 255 in base 16 gives "F"
                // then "FF". A negative value makes value % radix negative, so the digit is
                // indexed by its magnitude.
                result.Insert(0, Digits[(int) Math.Abs(value % radix)]);
                value /= radix;
            }
            while (value != 0);
            if (negative)
            {
                result.Insert(0, '-');
            }
            return result.ToString();
        }

        /// <summary>
        /// Converts a UnSigned Integer to its base Radix string representation.
        /// </summary>
        public static string ToString(ulong value, int radix)
        {
            XArgumentChecker.ThrowIfLessThan(2, radix, nameof(radix));
            XArgumentChecker.ThrowIfGreaterThan(Digits.Length, radix, nameof(radix));

            StringBuilder result = new StringBuilder();

            // A do/while, so that zero gives "0" rather than an empty string.
            do
            {
                // The radix is cast to uint so that the arithmetic stays unsigned; values above
                // long.MaxValue then convert without going negative.
                result.Insert(0, Digits[(int) (value % (uint) radix)]);
                value /= (uint) radix;
            }
            while (value > 0);
            return result.ToString();
        }

        #endregion NumericToString Methods

        #region TryStringToNumeric Methods

        /// <summary>
        /// Attempts to Parse and convert a String Representation of a Radix value to a typed value.
        /// </summary>
        /// <typeparam name="T">Value Type of the Converted Value</typeparam>
        /// <param name="text">String Representation of a radix Value to be converted</param>
        /// <param name="radix">Radix of the String Representation</param>
        /// <param name="value">If successful, converted Value</param>
        /// <returns>True if successful</returns>
        public static bool TryParse<T>(string text, XRadix radix, out T value)
            where T : struct,
                IComparable,
                IComparable<T>,
                IConvertible,
                IEquatable<T>,
                IFormattable => TryParse(text, (int) radix, out value);

        public static bool TryParseInt32(string text, int radix, out int result)
        {
            // Bases 10 and 16 go to the framework parser. NumberStyles.HexNumber takes no sign and
            // no "0x" prefix, and it accepts both letter cases.
            switch (radix)
            {
                case 10:
                    return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture,
                        out result);

                case 16:
                    return int.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture,
                        out result);
            }
            // Any other base falls back to the BigInteger path, which also checks that the result
            // fits in an int.
            return TryParse(text, radix, out result);
        }

        public static bool TryParseUInt16(string text, int radix, out ushort result)
        {
            // Bases 10 and 16 use ushort.TryParse. Other bases go through the generic parser,
            // which checks the ushort range.
            switch (radix)
            {
                case 10:
                    return ushort.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture,
                        out result);

                case 16:
                    return ushort.TryParse(text, NumberStyles.HexNumber,
                        CultureInfo.InvariantCulture, out result);
            }
            return TryParse(text, radix, out result);
        }

        /// <summary>
        /// Attempts to Parse and convert a String Representation of a Radix value to a typed value.
        /// </summary>
        /// <typeparam name="T">Value Type of the Converted Value</typeparam>
        /// <param name="text">String Representation of a radix Value to be converted</param>
        /// <param name="radix">Radix of the String Representation</param>
        /// <param name="value">If successful, converted Value</param>
        /// <returns>True if successful</returns>
        public static bool TryParse<T>(string text, int radix, out T value)
            where T : struct,
                IComparable,
                IComparable<T>,
                IConvertible,
                IEquatable<T>,
                IFormattable
        {
            // The out value is set before the try, so a failed parse still hands back default(T).
            value = default(T);
            // Every failure is reported as false, including a bad radix, a null text, an invalid
            // digit and an out-of-range result.
            try
            {
                value = Parse<T>(text, radix);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion TryStringToNumeric Methods

        #region StringToLong Methods

        /// <summary>
        /// Converts a String Representation of a Radix value to a typed value.
        /// </summary>
        /// <typeparam name="T">Value Type of the Converted Value</typeparam>
        /// <param name="text">String Representation of a radix Value to be converted</param>
        /// <param name="radix">Radix of the String Representation</param>
        /// <returns>Converted Numeric Value</returns>
        public static T Parse<T>(string text, XRadix radix)
            where T : struct,
                IComparable,
                IComparable<T>,
                IConvertible,
                IEquatable<T>,
                IFormattable => Parse<T>(text, (int) radix);

        /// <summary>
        /// Converts a String Representation of a Radix value to a typed value.
        /// </summary>
        /// <typeparam name="T">Value Type of the Converted Value</typeparam>
        /// <param name="text">String Representation of a radix Value to be converted</param>
        /// <param name="radix">Radix of the String Representation</param>
        /// <returns>Converted Numeric Value</returns>
        public static T Parse<T>(string text, int radix)
            where T : struct,
                IComparable,
                IComparable<T>,
                IConvertible,
                IEquatable<T>,
                IFormattable
        {
            XArgumentChecker.ThrowIfLessThan(2, radix, nameof(radix));
            XArgumentChecker.ThrowIfGreaterThan(Digits.Length, radix, nameof(radix));

            BigInteger result = 0;

            // A null text makes Trim throw. In TryParse that becomes false.
            text = text.Trim();

            if (radix == 10)
            {
                // The base-10 path accepts a leading sign and surrounding white space, so only
                // this path can produce a negative value.
                result = BigInteger.Parse(text, NumberStyles.Integer);
            }
            else
            {
                // Up to base 36 only one letter set is used, so upper-casing makes the parse
                // case-insensitive. Above 36, "a" and "A" are different digits.
                if (radix <= 36)
                {
                    text = text.ToUpper();
                }
                // An empty text leaves the loop without running and parses as 0.
                int i = 0;
                // The scan stops at the first inner white-space character. Trim has already
                // removed any at the ends.
                while (i < text.Length && !char.IsWhiteSpace(text[i]))
                {
                    char digit = text[i];
                    // IndexOf finds the digit's value in Digits, for example 'A' = 10, 'a' = 36
                    // and '/' = 63. A digit at or above the radix is rejected.
                    int power = Digits.IndexOf(digit);

                    if (power >= 0 && power < radix)
                    {
                        // Horner's rule: "1F" in base 16 gives (0*16+1)*16+15 = 31. BigInteger
                        // cannot overflow here, so the range is checked afterwards.
                        result *= radix;
                        result += power;
                        i++;
                    }
                    else
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                            "The digit '{0}' is not valid for radix {1}.", digit, radix), nameof(text));
                    }
                }

                // If the scan stopped before the end, the character it stopped on was inner white
                // space.
                if (i < text.Length)
                {
                    throw new ArgumentException(
                        string.Format(CultureInfo.InvariantCulture, "White space is not valid for radix {0}.", radix)
                        , nameof(text));
                }
            }

            // The range check must come before the casts in _ConvertToType, because an explicit
            // BigInteger cast throws OverflowException when the value is out of range.
            if (!_InBounds<T>(result))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "string representation '{0}' with radix of {1} is out of bounds for Type {2}.", text, radix,
                    typeof(T).Name), nameof(text));
            }

            return _ConvertToType<T>(result);
        }

        /// <summary>
        /// Only int, uint, byte, short, ushort, long and ulong are supported. Any other T is
        /// reported as out of bounds, so Parse throws.
        /// </summary>
        private static bool _InBounds<T>(BigInteger result)
            where T : struct,
                IComparable,
                IComparable<T>,
                IConvertible,
                IEquatable<T>,
                IFormattable
        {
            var type = typeof(T);
            if (type == typeof(int))
            {
                return result >= int.MinValue && result <= int.MaxValue;
            }
            if (type == typeof(uint))
            {
                return result >= uint.MinValue && result <= uint.MaxValue;
            }
            if (type == typeof(byte))
            {
                return result >= byte.MinValue && result <= byte.MaxValue;
            }
            if (type == typeof(short))
            {
                return result >= short.MinValue && result <= short.MaxValue;
            }
            if (type == typeof(ushort))
            {
                return result >= ushort.MinValue && result <= ushort.MaxValue;
            }
            if (type == typeof(long))
            {
                return result >= long.MinValue && result <= long.MaxValue;
            }
            return type == typeof(ulong)
                   && (result >= ulong.MinValue && result <= ulong.MaxValue);
        }

        /// <summary>
        /// Each branch casts to the exact T and boxes the result through ChangeType. Callers must
        /// check _InBounds first.
        /// </summary>
        private static T _ConvertToType<T>(BigInteger result)
            where T : struct,
                IComparable,
                IComparable<T>,
                IConvertible,
                IEquatable<T>,
                IFormattable
        {
            var type = typeof(T);

            if (type == typeof(int))
            {
                return (T) Convert.ChangeType((int) result, typeof(T));
            }
            if (type == typeof(uint))
            {
                return (T) Convert.ChangeType((uint) result, typeof(T));
            }
            if (type == typeof(byte))
            {
                return (T) Convert.ChangeType((byte) result, typeof(T));
            }
            if (type == typeof(short))
            {
                return (T) Convert.ChangeType((short) result, typeof(T));
            }
            if (type == typeof(ushort))
            {
                return (T) Convert.ChangeType((ushort) result, typeof(T));
            }
            if (type == typeof(long))
            {
                return (T) Convert.ChangeType((long) result, typeof(T));
            }
            return type == typeof(ulong) ? (T) Convert.ChangeType((ulong) result, typeof(T)) : default(T);
        }

        #endregion StringToLong Methods
    }
}
