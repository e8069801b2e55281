using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Manager.Model
{
    /// <summary>A currency other than the base currency that the business deals in.</summary>
    public sealed class ForeignCurrency : Currency
    {
        public string Code;
        [Required]
        public string Name;
        public string Symbol;
        public int? DecimalPlaces;
        /// <summary>Its rate against the base currency before any exchange rate is entered.</summary>
        public decimal StartingExchangeRate;
        public bool Inactive;

        public override string ToString() => string.IsNullOrEmpty(Code) ? Name : Code + " - " + Name;

        public override int GetDecimalPlaces() => DecimalPlaces ?? Master.Currencies.All.FirstOrDefault(x => x.Code == Code)?.DecimalPlaces ?? 2;

        // A currency is one by its key: the general ledger and a page read the business apart, each into objects of its own.
        public static bool operator ==(ForeignCurrency a, Object b) => a is null ? b is null : b is ForeignCurrency c && c.Key == a.Key;

        public static bool operator !=(ForeignCurrency a, Object b) => !(a == b);

        public override bool Equals(object o) => o is ForeignCurrency c && c.Key == Key;

        public override int GetHashCode() => Key.GetHashCode();
    }
}
