using System;
using System.Threading;

namespace ManagerServer.Extensions
{
    /// <summary>Amounts and dates as the pages show them, in the current culture (the preferences set it).</summary>
    internal static class DecimalExtensions
    {
        internal static string ToNumberString(this decimal value)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            return value.ToString("N2", culture);
        }

        internal static string ToNumberString(this decimal? value) => value?.ToNumberString();

        /// <summary>A number with its group separators and as many decimals as it holds (an exchange rate).</summary>
        internal static string ToLocalString2(this decimal value) => value.ToString("#,##0.############################", Thread.CurrentThread.CurrentCulture);

        /// <summary>An amount as a number, or with the currency's symbol.</summary>
        internal static string ToLocalString(this decimal value) => value.ToNumberString();

        internal static string ToLocalString(this decimal value, Guid? currency) => value.ToCurrencyString(currency);

        /// <summary>No date: no text.</summary>
        internal static string ToLocalShortDisplayString(this DateTime? value) => value?.ToLocalShortDisplayString();

        internal static string ToLocalShortDisplayString(this DateTime value)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            return value.ToString(culture.DateTimeFormat.ShortDatePattern, culture);
        }
    }
}
