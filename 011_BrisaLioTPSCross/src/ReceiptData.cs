/*
 * Holds the field values for one receipt and answers lookups by name. A fixed set of names is
 * answered from properties. "[NOW]" returns a timestamp captured on first read. Each header name
 * returns its header text, which has a default and counts as found only when it is not null or
 * whitespace. Every other name is looked up in a dictionary filled through AddFieldValue, where
 * item lists and similar repeaters are stored as RepeaterData. TryGetRepeaterSum totals the
 * SummableAmount of each entry in such a repeater.
 */
using System;
using System.Collections.Generic;

namespace BrisaLio.TPS.Cross {
    public class ReceiptData : IReceiptFieldValues {
        
        #region Constants
        /// <summary>
        /// TryGetValue answers this name and the header names below from properties, so anything
        /// added under them with AddFieldValue is stored but never returned.
        /// </summary>
        public const string CurrentDateTimeName = "[NOW]";

        public const string AmountHeaderName = "AmountHeader";
        public const string SoldItemsHeaderName = "SoldItemsHeader";
        public const string BoughtItemsHeaderName = "BoughtItemsHeader";
        public const string ReturnItemsHeaderName = "ReturnItemsHeader";
        public const string LayawayItemsHeaderName = "LayawayItemsHeader";
        public const string SoldItemsTotalHeaderName = "SoldItemsTotalHeader";
        public const string BoughtItemsTotalHeaderName = "BoughtItemsTotalHeader";
        public const string ReturnItemsTotalHeaderName = "ReturnItemsTotalHeader";
        public const string LayawayItemsTotalHeaderName = "LayawayItemsTotalHeader";
        /// <summary>
        /// Names with no matching property; TryGetValue finds them only when AddFieldValue has
        /// stored them.
        /// </summary>
        public const string SoldItemsName = "SoldItems";
        public const string BoughtItemsName = "BoughtItems";
        public const string ReturnItemsName = "ReturnItems";
        public const string LayawayItemsName = "LayawayItems";
        public const string SalesTaxName = "SalesTax";
        public const string SalesTaxTotalName = "SalesTaxTotal";
        public const string SoldItemsTotalName = "SoldItemsTotal";
        public const string BoughtItemsTotalName = "BoughtItemsTotal";
        public const string ReturnItemsTotalName = "ReturnItemsTotal";
        public const string LayawayItemsTotalName = "LayawayItemsTotal";
        #endregion

        #region Member Variables
        /// <summary>
        /// Null until Now is first read, then fixed, so every "[NOW]" lookup on this receipt
        /// returns the same time.
        /// </summary>
        Nullable<DateTime> _now = null;


        Dictionary<String, Object> _fieldValues = new Dictionary<String, Object>();
        #endregion

        #region Public Properties    
        /// <summary>
        /// Header defaults. Setting a header to null or whitespace makes its name report not found
        /// and makes ContainsValue return false.
        /// </summary>
        public string AmountHeader { get; set; } = "AMOUNT";

        public string SoldItemsHeader { get; set; } = "ITEMS SOLD";

        public string BoughtItemsHeader { get; set; } = "ITEMS BOUGHT";

        public string ReturnItemsHeader { get; set; } = "ITEMS RETURNED";

        public string LayawayItemsHeader { get; set; } = "LAYAWAY ITEMS";

        public string SoldItemsTotalHeader { get; set; } = "Sell Total";

        public string BoughtItemsTotalHeader { get; set; } = "Buy Total";

        public string ReturnItemsTotalHeader { get; set; } = "Returns Total";

        public string LayawayItemsTotalHeader { get; set; } = "Layaways Total";

        public Nullable<Decimal> AmountTendered { get; set; }

        public DateTime Now {
            get {
                if (_now == null) {
                    _now = DateTime.Now;
                }

                return (DateTime)_now;
            }
        }
        #endregion

        #region Interface IReceiptFieldValues
        public Boolean ContainsValue(String valueName) {
            Object value;
            // Example: with SoldItemsHeader set to " ", TryGetValue returns false and so does this
            // method; a name stored with a null value also gives false.
            return TryGetValue(valueName, out value) && value != null;
        }
        /// <summary>
        /// For header names the out value is assigned even when false is returned, so a caller that
        /// ignores the result still receives the null or whitespace text.
        /// </summary>
        public Boolean TryGetValue(String valueName, out Object value) {
            switch (valueName) {
                case CurrentDateTimeName:
                    value = Now;
                    return true;

                case AmountHeaderName:
                    value = AmountHeader;
                    return String.IsNullOrWhiteSpace(AmountHeader) == false;

                case SoldItemsHeaderName:
                    value = SoldItemsHeader;
                    return String.IsNullOrWhiteSpace(SoldItemsHeader) == false;

                case BoughtItemsHeaderName:
                    value = BoughtItemsHeader;
                    return String.IsNullOrWhiteSpace(BoughtItemsHeader) == false;

                case ReturnItemsHeaderName:
                    value = ReturnItemsHeader;
                    return String.IsNullOrWhiteSpace(ReturnItemsHeader) == false;

                case LayawayItemsHeaderName:
                    value = LayawayItemsHeader;
                    return String.IsNullOrWhiteSpace(LayawayItemsHeader) == false;

                case SoldItemsTotalHeaderName:
                    value = SoldItemsTotalHeader;
                    return String.IsNullOrWhiteSpace(SoldItemsTotalHeader) == false;

                case BoughtItemsTotalHeaderName:
                    value = BoughtItemsTotalHeader;
                    return String.IsNullOrWhiteSpace(BoughtItemsTotalHeader) == false;

                case ReturnItemsTotalHeaderName:
                    value = ReturnItemsTotalHeader;
                    return String.IsNullOrWhiteSpace(ReturnItemsTotalHeader) == false;

                case LayawayItemsTotalHeaderName:
                    value = LayawayItemsTotalHeader;
                    return String.IsNullOrWhiteSpace(LayawayItemsTotalHeader) == false;

                default:
                    // A null name falls through to this branch, and the dictionary then throws
                    // ArgumentNullException.
                    return _fieldValues.TryGetValue(valueName, out value);
            }
        }

        /// <summary>
        /// The stored value must be a RepeaterData whose entries all implement
        /// ISummableRepeaterAmount; otherwise the casts throw InvalidCastException. Example:
        /// entries of 4.50 and 2.25 give a sum of 6.75 and true. An empty repeater gives 0 and
        /// true. An unknown name gives 0 and false.
        /// </summary>
        public Boolean TryGetRepeaterSum(String repeaterName, out Decimal sum) {
            sum = 0.0M;

            Object repeaterValue;
            if (_fieldValues.TryGetValue(repeaterName, out repeaterValue)) {
                foreach (ISummableRepeaterAmount summableAmount in (RepeaterData)repeaterValue) {
                    if (summableAmount.SummableAmount != null) {
                        sum += (Decimal)summableAmount.SummableAmount;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Dictionary.Add stores each name once. A repeated name throws ArgumentException, and a
        /// null name throws ArgumentNullException.
        /// </summary>
        public void AddFieldValue(String valueName, Object value) {
            _fieldValues.Add(valueName, value);
        }
        #endregion
    }
}
