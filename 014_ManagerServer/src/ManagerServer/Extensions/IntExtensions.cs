/*
 * Formats whole numbers for display in the current thread's culture: as plain grouped numbers,
 * with negatives in parentheses, or as debit and credit amounts through localized templates.
 * NumberToWords spells an int out in English words, recursing on millions, thousands and hundreds.
 */
using System;
using System.Threading;
using ManagerServer.Globalization;

namespace ManagerServer.Extensions
{
    internal static class IntExtensions
    {
        internal static string ToLocalString(this int value)
        {
            // N0 gives group separators and no decimals, so 1234567 shows as "1,234,567" under an
            // English culture.
            var culture = Thread.CurrentThread.CurrentCulture;
            return value.ToString("N0", culture);
        }

        internal static string ToLocalString(this int? value)
        {
            if (value == null)
            {
                return null;
            }

            return ToLocalString(value.Value);
        }

        internal static string ToNumberStringWithParentheses(this int value)
        {
            if (value < 0)
            {
                // The magnitude is formatted and then wrapped, so -1500 shows as "(1,500)".
                return "(" + ToLocalString(value * -1) + ")";
            }

            return ToLocalString(value);
        }

        internal static string ToNumberStringAsDrCr(this int value)
        {
            // Positive values fill the debit template and negative values fill the credit template
            // with their magnitude. Zero is shown bare.
            if (value > 0)
            {
                return String.Format(Strings.XXX_Dr, ToLocalString(value));
            }

            else if (value < 0)
            {
                return String.Format(Strings.XXX_Cr, ToLocalString(value * -1));
            }

            return ToLocalString(value);
        }

        /// <summary>
        /// The long overloads follow the same rules as the int ones.
        /// </summary>
        internal static string ToLocalString(this long value)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            return value.ToString("N0", culture);
        }

        internal static string ToLocalString(this long? value)
        {
            if (value == null)
            {
                return null;
            }

            return ToLocalString(value.Value);
        }

        internal static string ToNumberStringWithParentheses(this long value)
        {
            if (value < 0)
            {
                return "(" + ToLocalString(value * -1) + ")";
            }

            return ToLocalString(value);
        }

        internal static string ToNumberStringAsDrCr(this long value)
        {
            if (value > 0)
            {
                return String.Format(Strings.XXX_Dr, ToLocalString(value));
            }

            else if (value < 0)
            {
                return String.Format(Strings.XXX_Cr, ToLocalString(value * -1));
            }

            return ToLocalString(value);
        }

        public static string NumberToWords(this int value)
        {
            if (value == 0)
            {
                return "Zero";
            }

            if (value < 0)
            {
                return "Minus " + NumberToWords(Math.Abs(value));
            }

            var words = "";

            // Each scale takes its count, spells it by recursion and keeps the remainder: 1234
            // yields "One Thousand ", then "Two Hundred ", leaving 34.
            if (value / 1000000 > 0)
            {
                words = words + NumberToWords((value / 1000000)) + " Million ";
                value %= 1000000;
            }

            if (value / 1000 > 0)
            {
                words = words + NumberToWords(value / 1000) + " Thousand ";
                value %= 1000;
            }

            if (value / 100 > 0)
            {
                words = words + NumberToWords(value / 100) + " Hundred ";
                value %= 100;
            }

            if (value > 0)
            {
                // "and" goes before the last two digits only when a larger part was written,
                // giving "One Thousand Two Hundred and Thirty-Four". A number with no remainder,
                // such as 2000, keeps a trailing space.
                if (words != "")
                {
                    words += "and ";
                }

                var unitsMap = new[] { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
                var tensMap = new[] { "Zero", "Ten", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };

                // Below 20 the units table is used. From 20 up, the tens word is hyphenated to any
                // nonzero units digit, as in "Thirty-Four".
                if (value < 20)
                {
                    words += unitsMap[value];
                }
                else
                {
                    words += tensMap[value / 10];
                    if ((value % 10) > 0)
                    {
                        words += "-" + unitsMap[value % 10];
                    }
                }
            }
            return words;
        }
    }
}
