/*
 * Turns a DataSize byte count into text driven by a short format code that formatRegex reads as a
 * unit letter (A, B, K, M, G or T), an optional digit precision and an optional '*' that drops the
 * unit suffix. The two shorter overloads pass "A" or the given format on with the current culture,
 * so all text comes from the three-argument method. "A" picks the largest unit in which the
 * value's whole part is at least one.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZenbeTra.Core.Utils
{
    /// <summary>
    /// Defines ToString partial class
    /// </summary>
    public partial struct DataSize
    {
        #region ToString Methods

        /// <summary>
        /// Returns a string representation of the DataSize with automatic units.
        /// </summary>
        /// <returns>A string formatted.</returns>
        public override string ToString()
        {
            return ToString("A", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Returns a string representation of the DataSize showing a given unit.
        /// </summary>
        /// <param name="format">The string format to display the result.</param>
        /// <returns>A string formatted.</returns>
        public string ToString(string format)
        {
            return ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Returns a string representation of the DataSize with auto units.
        /// </summary>
        /// <param name="format">A composite format string</param>
        /// <param name="formatProvider">The IFormatProvider to use.</param>
        /// <returns>A string formatted.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // A null or empty format falls back to automatic unit choice.
            if (string.IsNullOrEmpty(format))
            {
                format = "A";
            }

            Match match = formatRegex.Match(format);

            if (match.Success)
            {
                decimal size;
                int precision;

                if (match.Groups["precision"].Success)
                {
                    // A digit run too long for int fails TryParse and is rejected the same way as
                    // a value outside 0 to 99.
                    if (int.TryParse(match.Groups["precision"].Value, out precision))
                    {
                        if (precision > 99 || precision < 0)
                        {
                            throw new FormatException("Invalid format specifier.");
                        }
                    }
                    else
                    {
                        throw new FormatException("Invalid format specifier.");
                    }
                }
                else
                {
                    // Without precision digits the number shows two decimals.
                    precision = 2;
                }

                string suffix;
                // The regex ignores case, so the captured letter is uppercased with the invariant
                // culture to meet the case labels.
                switch (match.Groups["unit"].Value.ToUpper(CultureInfo.InvariantCulture))
                {
                    case "A":
                        // Math.Abs makes negative sizes choose a unit by magnitude. Example:
                        // 1,572,864 bytes gives 0 whole terabytes and gigabytes but 1.5 megabytes,
                        // which truncates to 1, so case "M" runs and, with an English culture,
                        // yields "1.50 Mbps".
                        if (decimal.Truncate(Math.Abs(TotalTerabytes)) >= decimal.One)
                            goto case "T";
                        else if (decimal.Truncate(Math.Abs(TotalGigabytes)) >= decimal.One)
                            goto case "G";
                        else if (decimal.Truncate(Math.Abs(TotalMegabytes)) >= decimal.One)
                            goto case "M";
                        else if (decimal.Truncate(Math.Abs(TotalKilobytes)) >= decimal.One)
                            goto case "K";
                        else
                            goto case "B";

                    case "B":
                        size = TotalBytes;
                        suffix = DataSize.ByteSuffix;
                        // A byte count is whole, so any requested precision is overridden with
                        // zero.
                        precision = 0;
                        break;

                    case "K":
                        size = TotalKilobytes;
                        suffix = DataSize.KilobyteSuffix;
                        break;

                    case "M":
                        size = TotalMegabytes;
                        suffix = DataSize.MegabyteSuffix;
                        break;

                    case "G":
                        size = TotalGigabytes;
                        suffix = DataSize.GigabyteSuffix;
                        break;

                    case "T":
                        size = TotalTerabytes;
                        suffix = DataSize.TerabyteSuffix;
                        break;

                    default:
                        throw new FormatException("Invalid format specifier.");
                }

                // A trailing '*' returns only the number, for example "K1*" on 1536 bytes gives
                // "1.5".
                if (match.Groups["nosuffix"].Success)
                {
                    // The N specifier adds the provider's group separators, so large byte counts
                    // read as "1,000 Bps" style text.
                    return string.Format(formatProvider, "{0:N" + precision.ToString() + "}", size);
                }
                else
                {
                    return string.Format(formatProvider, "{0:N" + precision.ToString() + "} {1}", size, suffix);
                }
            }
            else
            {
                // Reached when the format holds no unit letter at all.
                throw new FormatException("Invalid format specifier.");
            }

        }
        #endregion ToString Methods
    }
}
