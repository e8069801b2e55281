using System;
using System.Linq;

namespace Manager.Model.Master
{
    public static class Currencies
    {
        /// <summary>A currency of the world list (ISO 4217), keyed by a fixed Guid made from its code.</summary>
        public class InBuiltCurrency
        {
            public Guid Key;
            public string Code;
            public string Name;
            public string Symbol;
            public int DecimalPlaces = 2;
            /// <summary>Its rate against the others before the business enters any (the list holds no market rates: 1).</summary>
            public decimal ExchangeRate = 1;

            public override string ToString() => Code + " - " + Name;
        }

        public sealed class Currency : InBuiltCurrency
        {
        }

        static Currency Make(string code, string name, string symbol, int decimals = 2)
        {
            var bytes = new byte[16];
            System.Text.Encoding.ASCII.GetBytes(code).CopyTo(bytes, 0);
            return new Currency { Key = new Guid(bytes), Code = code, Name = name, Symbol = symbol, DecimalPlaces = decimals };
        }

        public static readonly Currency[] All =
        {
            Make("AUD", "Australian dollar", "$"),
            Make("CAD", "Canadian dollar", "$"),
            Make("CHF", "Swiss franc", "CHF"),
            Make("CNY", "Chinese yuan", "¥"),
            Make("EUR", "Euro", "€"),
            Make("GBP", "Pound sterling", "£"),
            Make("INR", "Indian rupee", "₹"),
            Make("JPY", "Japanese yen", "¥", 0),
            Make("NZD", "New Zealand dollar", "$"),
            Make("USD", "United States dollar", "$"),
            Make("ZAR", "South African rand", "R"),
        };

        /// <summary>The world list as the transaction exchange rate form reads it.</summary>
        public static InBuiltCurrency[] Values => All;

        public static Currency Get(Guid key) => All.SingleOrDefault(x => x.Key == key);

        public static Currency Get(Guid? key) => key == null ? null : Get(key.Value);

        /// <summary>The decimal places amounts in the currency are rounded to (2 for a currency the list does not hold).</summary>
        public static int GetDecimalDigits(Guid? key) => Get(key)?.DecimalPlaces ?? 2;
    }
}
