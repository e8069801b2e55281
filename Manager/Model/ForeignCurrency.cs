using System.ComponentModel.DataAnnotations;

namespace Manager.Model
{
    /// <summary>A currency other than the base currency that the business deals in.</summary>
    public sealed class ForeignCurrency : Object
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
    }
}
