using System;
using System.Threading;
using Manager.Model.Master;

namespace ManagerServer.Extensions
{
    /// <summary>How an amount names its currency: not at all, by its symbol, or by its code.</summary>
    public enum CurrencySymbol
    {
        None,
        Short,
        Long,
    }

    /// <summary>Amounts in a currency as the pages show them, in the current culture's number format.</summary>
    internal static class CurrencyExtensions
    {
        internal static string ToCurrencyString(this decimal value, Currencies.Currency currency, CurrencySymbol symbol = CurrencySymbol.Short)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            var number = Math.Abs(value).ToString("N" + (currency?.DecimalPlaces ?? 2), culture);
            var sign = value < 0 ? "-" : "";
            if (currency == null || symbol == CurrencySymbol.None)
                return sign + number;
            return symbol == CurrencySymbol.Long ? sign + currency.Code + " " + number : sign + currency.Symbol + number;
        }

        internal static string ToCurrencyString(this decimal value, Guid? currency, CurrencySymbol symbol = CurrencySymbol.Short) =>
            value.ToCurrencyString(Currencies.Get(currency), symbol);

        internal static string ToCurrencyString(this decimal value, Guid currency, CurrencySymbol symbol = CurrencySymbol.Short) =>
            value.ToCurrencyString(Currencies.Get(currency), symbol);

        /// <summary>No amount: no text.</summary>
        internal static string ToCurrencyString(this decimal? value, Guid? currency, CurrencySymbol symbol = CurrencySymbol.Short) =>
            value == null ? null : value.Value.ToCurrencyString(currency, symbol);

        /// <summary>A negative amount in parentheses: -250 → (250.00).</summary>
        internal static string ToCurrencyStringWithParentheses(this decimal value, Guid? currency) =>
            value < 0 ? "(" + (-value).ToCurrencyString(currency) + ")" : value.ToCurrencyString(currency);

        /// <summary>A debit (positive) or credit (negative) amount named as such.</summary>
        internal static string ToCurrencyStringAsDrCr(this decimal value, Guid? currency, CurrencySymbol symbol = CurrencySymbol.Short) =>
            value > 0 ? string.Format(Globalization.Strings.XXX_Dr, value.ToCurrencyString(currency, symbol))
            : value < 0 ? string.Format(Globalization.Strings.XXX_Cr, (-value).ToCurrencyString(currency, symbol))
            : value.ToCurrencyString(currency, symbol);
    }
}
